/*
 * Builds a filter panel for history types as a two-column grid: a header row with a caption and a
 * close arrow, then one tappable row per type with a check mark and a bottom divider. Tapping a
 * row runs SelectedFilterCommand with that row's type, which writes SelectedFilter, and each check
 * mark's visibility is derived from SelectedFilter. IsShowControl drives a vertical slide:
 * changing it, or the panel growing taller, calls AnimationControl, which moves the grid to its
 * normal position or up by its full measured height.
 */
using System;
using MagnuM.Converters;
using MagnuM.Enums;
using System.Windows.Input;
using Xamarin.Forms;

namespace MagnuM.Controls
{
    public class DropDownListControl : Grid
    {
        private string _Title;
        private ICommand _selectedFilterCommand;
        private ICommand _hideControlCommand;
        /// <summary>
        /// Largest height seen so far; starting at -1 lets the first SizeChanged, even one
        /// reporting zero, record a height and run the animation.
        /// </summary>
        private double _controlHeight = -1;

        public string Title
        {
            get { return _Title; }
            set { _Title = value; }
        }


        public static readonly BindableProperty IsShowControlProperty = BindableProperty.Create(
            propertyName: "IsShowControl",
            returnType: typeof(bool),
            declaringType: typeof(DropDownListControl),
            defaultValue: false,
            defaultBindingMode: BindingMode.OneWay,
            validateValue: null,
            propertyChanged: HandleIsShowControlChanged);

        public bool IsShowControl
        {
            get { return (bool)GetValue(IsShowControlProperty); }
            set { SetValue(IsShowControlProperty, value); }
        }

        public static readonly BindableProperty SelectedFilterProperty = BindableProperty.Create(
            propertyName: "SelectedFilter",
            returnType: typeof(EHistoryType),
            declaringType: typeof(DropDownListControl),
            defaultValue: EHistoryType.All,
            defaultBindingMode: BindingMode.OneWay);

        public EHistoryType SelectedFilter
        {
            get { return (EHistoryType)GetValue(SelectedFilterProperty); }
            set { SetValue(SelectedFilterProperty, value); }
        }

        public ICommand SelectedFilterCommand
        {
            // Created on first access and cached, so the bindings from every row share one command
            // instance.
            get { return _selectedFilterCommand ?? (_selectedFilterCommand = new Command<EHistoryType>((param) => OnSelectedFilterCommand(param))); }
        }

        public ICommand HideControlCommand
        {
            get { return _hideControlCommand ?? (_hideControlCommand = new Command(() => OnHideControlCommand())); }
        }

        public DropDownListControl()
        {
            BackgroundColor = Helpers.StyleManager.GetAppResource<Xamarin.Forms.Color>("whiteTwo");
            RowSpacing = 0;
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.83, GridUnitType.Star) });
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.17, GridUnitType.Star) });
            // Header row height depends on the platform: 44 on iOS and Windows Phone, 64 on
            // Android.
            RowDefinitions.Add(new RowDefinition { Height = Device.OnPlatform<GridLength>(iOS: 44, Android: 64, WinPhone: 44) });
            var titleLabel = new Label()
            {
                Text = MagnuM.Resources.Strings.General.HistoryShowingIs,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            var closeHideControl = new ClickableContentView()
            {
                BindingContext = this,
                Content = new Image()
                {
                    Source = "arrow_close",
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                }
            };
            closeHideControl.SetBinding(ClickableContentView.CommandProperty, "HideControlCommand");
            // The caption spans both columns and the close arrow sits over the right one, keeping
            // the caption centred across the full width.
            Children.Add(titleLabel, 0, 2, 0, 1);
            Children.Add(closeHideControl, 1, 2, 0, 1);
            // These calls must come after the header row, since each call appends one row
            // definition and places its children at the row number it is given.
            AddItemToList(EHistoryType.All, 1);
            AddItemToList(EHistoryType.Alarming, 2);
            AddItemToList(EHistoryType.Service, 3);
            AddItemToList(EHistoryType.Information, 4);
            // Only growth re-runs the animation; while hidden, a taller panel shifted up by its
            // older, smaller height would leave its bottom part showing. Example: a first height
            // of 280 with IsShowControl false moves the panel to -280.
            this.SizeChanged += (sender, e) => 
            {
                if(_controlHeight < this.Height)
                {
                    _controlHeight = this.Height;
                    AnimationControl();
                }
            };
        }

        private string GetTitleByHistoryType(EHistoryType type)
        {
            switch (type)
            {
                case EHistoryType.All:
                    return MagnuM.Resources.Strings.General.HistoryAll;
                case EHistoryType.Alarming:
                    return MagnuM.Resources.Strings.General.HistoryAlarming;
                case EHistoryType.Service:
                    return MagnuM.Resources.Strings.General.HistoryService;
                case EHistoryType.Information:
                    return MagnuM.Resources.Strings.General.HistoryInformation;
                // Only the four handled values have captions; any other value throws
                // ArgumentException.
                default: throw new ArgumentException("wrong type enum");
            }
        }

        private void AddItemToList(EHistoryType type, int row)
        {
            RowDefinitions.Add(new RowDefinition { Height = 54 });
            var titleLabel = new ClickableContentView()
            {
                BindingContext = this,
                Content = new Label()
                {
                    TextColor = Helpers.StyleManager.GetAppResource<Xamarin.Forms.Color>("darktwo"),
                    Text = GetTitleByHistoryType(type),
                    FontSize = Helpers.StyleManager.GetAppResource<double>($"FontSize_14"),
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                }
            };
            titleLabel.SetBinding(ClickableContentView.CommandProperty, "SelectedFilterCommand");
            // The parameter is fixed per row, so the shared command learns which filter was
            // tapped.
            titleLabel.CommandParameter = type;
            var imageIndicator = new Image()
            {
                BindingContext = this,
                Source = "arrow_check_mark",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // Visibility comes from the converter, given SelectedFilter and this row's type as
            // parameter; any change to SelectedFilter re-evaluates every row's check mark.
            imageIndicator.SetBinding(IsVisibleProperty, new Binding("SelectedFilter", BindingMode.Default, new SelectedHistoryFilterToIconVisibleConverter(), type));
            Children.Add(titleLabel, 0, 2, row, row + 1);
            Children.Add(imageIndicator, 1, 2, row, row + 1);
            // A 1-unit divider anchored to the bottom of the row and spanning both columns.
            Children.Add(new BoxView() { HeightRequest = 1, BackgroundColor = Helpers.StyleManager.GetAppResource<Xamarin.Forms.Color>("pinkishGrey"), VerticalOptions = LayoutOptions.End }, 0, 2, row, row + 1);
        }

        void OnSelectedFilterCommand(EHistoryType type)
        {
            SelectedFilter = type;
        }

        void OnHideControlCommand()
        {
            // This toggles the property rather than setting it to false; the property-changed
            // handler then runs the animation.
            this.IsShowControl = !this.IsShowControl;
        }

        /// <summary>
        /// Shown means translation 0; hidden means shifted up by the recorded height, so the panel
        /// sits just above its laid-out position. Being async void lets SizeChanged and the
        /// property handler start it without waiting.
        /// </summary>
        async void AnimationControl()
        {
            if (this.IsShowControl)
                await this.TranslateTo(0, 0);
            else
                await this.TranslateTo(0, -_controlHeight);
        }

        static void HandleIsShowControlChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (DropDownListControl)bindable;
            control.AnimationControl();
        }

    }
}
