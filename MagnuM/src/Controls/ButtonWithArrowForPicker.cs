/*
 * Shows a value as a row with text and an arrow image, and can put an invisible picker over that
 * row to choose the value from a list. The constructor's converter renders both the row's label
 * and the picker's items, and the picker's SelectedItem is bound two-way to DisplayedValue. While
 * EnablePicker is false the picker is outside the grid, so a tap goes to the view's recognizer,
 * which runs Command. Turning EnablePicker on puts the picker on top of the row and copies
 * DisplayedValue into it.
 */
using MagnuM.Converters;
using MagnuM.Enums;
using MagnuM.Helpers;
using System.Collections.Generic;
using Xamarin.Forms;

namespace MagnuM.Controls
{
    public class ButtonWithArrowForPicker : ContentView
    {
        #region BindableProperties

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
            propertyName: nameof(Command),
            returnType: typeof(System.Windows.Input.ICommand),
            declaringType: typeof(ButtonWithArrowForPicker));

        public static readonly BindableProperty TitleProperty = BindableProperty.Create(
            propertyName: nameof(Title),
            returnType: typeof(string),
            declaringType: typeof(ButtonWithArrowForPicker));

        /// <summary>
        /// Two-way by default so a choice made in the picker flows back to the bound view-model
        /// value. The constructor's value (ByTime by default) is shown until something is bound.
        /// A null, e.g. from the picker while its items are reset, keeps the current value.
        /// </summary>
        public static readonly BindableProperty DisplayedValueProperty = BindableProperty.Create(
            propertyName: nameof(DisplayedValue),
            returnType: typeof(object),
            declaringType: typeof(ButtonWithArrowForPicker),
            defaultBindingMode: BindingMode.TwoWay,
            defaultValueCreator: bindable => ((ButtonWithArrowForPicker)bindable)._defaultValue,
            coerceValue: (bindable, value) => value ?? ((ButtonWithArrowForPicker)bindable).DisplayedValue);

        /// <summary>
        /// It is false by default, and a default value raises no change, so the picker starts out
        /// of the layout.
        /// </summary>
        public static readonly BindableProperty EnablePickerProperty = BindableProperty.Create(
            propertyName: nameof(EnablePicker),
            returnType: typeof(bool),
            declaringType: typeof(ButtonWithArrowForPicker),
            defaultValue: false);

        /// <summary>
        /// Items offered by the picker. Each is shown through the converter, and the chosen one
        /// becomes DisplayedValue.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            propertyName: nameof(ItemsSource),
            returnType: typeof(System.Collections.IList),
            declaringType: typeof(ButtonWithArrowForPicker));
        #endregion

        public System.Windows.Input.ICommand Command
        {
            get => (System.Windows.Input.ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public object DisplayedValue
        {
            get => GetValue(DisplayedValueProperty);
            set => SetValue(DisplayedValueProperty, value);
        }

        public bool EnablePicker
        {
            get => (bool)GetValue(EnablePickerProperty);
            set => SetValue(EnablePickerProperty, value);
        }

        public System.Collections.IList ItemsSource
        {
            get => (System.Collections.IList)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        private ExtendedPicker _picker;

        /// <summary>
        /// Per-instance starting value of DisplayedValue, returned by that property's default-value
        /// creator.
        /// </summary>
        private readonly object _defaultValue;

        /// <summary>
        /// Starts with schedule-type text and ByTime as the value.
        /// </summary>
        public ButtonWithArrowForPicker() : this(new EScheduleTypeConverter(), EAutorunType.ByTime)
        {
        }

        /// <summary>
        /// Shows value and the picker items through converter, e.g. a DayOfWeek through
        /// DayOfWeekConverter.
        /// </summary>
        public ButtonWithArrowForPicker(IValueConverter converter, object value)
        {
            // This is assigned before any binding below touches DisplayedValue, because the
            // default-value creator reads this field when the property is first used.
            _defaultValue = value;
            Padding = new Thickness(1);
            BackgroundColor = StyleManager.GetAppResource<Color>(Theme.Colors.dark.ToString());

            var viewTapReconizer = new TapGestureRecognizer();
            viewTapReconizer.BindingContext = this;
            viewTapReconizer.SetBinding(TapGestureRecognizer.CommandProperty, CommandProperty.PropertyName);

            var labelTitle = new Label
            {
                BindingContext = this,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                TextColor = StyleManager.GetAppResource<Color>(Theme.Colors.cloudyBlue.ToString()),
                InputTransparent = true
            };
            labelTitle.SetBinding(Label.TextProperty, TitleProperty.PropertyName);

            var labelButton = new Label
            {
                BindingContext = this,
                TextColor = StyleManager.GetAppResource<Color>(Theme.Colors.cloudyBlue.ToString()),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontSize = StyleManager.GetAppResource<double>(Theme.Sizes.FontSize_15.ToString()),
                InputTransparent = true
            };
            // The label text is DisplayedValue passed through the converter. This binding also
            // reads DisplayedValue, which creates its default.
            labelButton.SetBinding(Label.TextProperty, DisplayedValueProperty.PropertyName, converter: converter);

            Image image = new Image
            {
                Source = "open_system_list",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.EndAndExpand,
            };

            // It stays out of the grid until EnablePicker turns true. Its opacity is 0.1 on iOS
            // and 0 elsewhere, so the row beneath stays visible.
            var picker = new ExtendedPicker()
            {
                BindingContext = this,
                TextColor = StyleManager.GetAppResource<Color>(Theme.Colors.dark.ToString()),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Opacity = Device.OnPlatform<double>(0.1, 0, 0),
                BackgroundColor = Color.Transparent
            };

            picker.SetBinding(Picker.ItemsSourceProperty, ItemsSourceProperty.PropertyName);
            // The path "." hands each item itself to the converter, so list entries read the same
            // way as the label.
            picker.ItemDisplayBinding = new Binding(".", BindingMode.Default, converter);
            // IsEnabled follows EnablePicker, just as the picker's presence in the grid does.
            picker.SetBinding(VisualElement.IsEnabledProperty, EnablePickerProperty.PropertyName);
            // Two-way, so picking an item writes DisplayedValue and a new DisplayedValue selects
            // that item. Any null pushed back by the picker is turned into the current value by
            // the coercion.
            picker.SetBinding(Picker.SelectedItemProperty, DisplayedValueProperty.PropertyName, BindingMode.TwoWay);

            _picker = picker;

            var grid = new Grid();

            // InputTransparent so the row never takes taps itself. Taps reach either the picker
            // above it or the view's tap recognizer.
            var rowLayout = new StackLayout
            {
                BackgroundColor = StyleManager.GetAppResource<Color>(Theme.Colors.dark.ToString()),
                Padding = new Thickness(5),
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Children = { labelButton, image },
                InputTransparent = true
            };
            grid.Children.Add(rowLayout, 0, 0);

            GestureRecognizers.Add(viewTapReconizer);

            Content = grid;
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(EnablePicker))
            {
                var grid = Content as Grid;
                // Removing first means the picker is never added twice. When the picker is
                // disabled, removing it lets taps fall through to the view's recognizer and
                // Command. Removing a child that is absent does nothing.
                grid.Children.Remove(_picker);
                if (EnablePicker)
                {
                    // The picker goes in the same cell as the row and after it, so it lies on top
                    // and gets the tap that opens the list.
                    grid.Children.Add(_picker, 0, 0);
                    // The current value is copied in so the reattached picker shows it as
                    // selected. Because the binding is two-way, the same value flows back to
                    // DisplayedValue unchanged.
                    _picker.SelectedItem = DisplayedValue;
                }
            }
        }
    }
}
