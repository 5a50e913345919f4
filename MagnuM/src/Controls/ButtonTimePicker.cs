/*
 * Shows a time as a tappable label by putting a nearly invisible time picker over it in the same
 * grid cell, so a tap opens the platform picker while the label shows the value. The picker is
 * bound two-way to Time. Each change of Time reaches OnPropertyChanged, which rewrites
 * DisplayedValue as hours and minutes, and the label shows DisplayedValue. Command is bound to a
 * tap recognizer on the whole view.
 */
using MagnuM.Enums;
using MagnuM.Helpers;
using System;
using Xamarin.Forms;

namespace MagnuM.Controls
{
    /// <summary>
    /// Adds nothing to TimePicker and is used as the overlay picker below.
    /// </summary>
    public class ExtendedTimePicker : TimePicker
    {
        public ExtendedTimePicker()
        {

        }
    }

    public class ButtonTimePicker : ContentView
    {
        #region BindableProperties

        /// <summary>
        /// It is two-way by default so the formatted text can flow back to a bound source, and
        /// UpdateSourceFromPicker is the only code that writes it.
        /// </summary>
        public static readonly BindableProperty DisplayedValueProperty = BindableProperty.Create(
           propertyName: nameof(DisplayedValue),
           returnType: typeof(string),
           declaringType: typeof(ButtonTimePicker),
           defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
            propertyName: nameof(Command),
            returnType: typeof(System.Windows.Input.ICommand),
            declaringType: typeof(ButtonTimePicker));

        public static readonly BindableProperty TimeProperty = BindableProperty.Create(
            propertyName: nameof(Time),
            returnType: typeof(TimeSpan),
            declaringType: typeof(View),
            defaultValue: default(TimeSpan),
            defaultBindingMode: BindingMode.OneWay);
        #endregion

        public string DisplayedValue
        {
            get => (string)GetValue(DisplayedValueProperty);
            set => SetValue(DisplayedValueProperty, value);
        }

        public System.Windows.Input.ICommand Command
        {
            get => (System.Windows.Input.ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public TimeSpan Time
        {
            get { return (TimeSpan)GetValue(TimeProperty); }
            set { SetValue(TimeProperty, value); }
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // A bindable property raises no change when it is set to the value it already holds,
            // so the label refreshes only when the time really differs.
            if (propertyName == nameof(Time))
            {
                UpdateSourceFromPicker();
            }
        }

        private ExtendedTimePicker _timePicker;

        public ButtonTimePicker()
        {
            BackgroundColor = Color.Transparent;

            var viewTapReconizer = new TapGestureRecognizer();
            viewTapReconizer.BindingContext = this;
            viewTapReconizer.SetBinding(TapGestureRecognizer.CommandProperty, CommandProperty.PropertyName);

            var labelButton = new Label
            {
                BindingContext = this,
                TextColor = StyleManager.GetAppResource<Color>(Theme.Colors.cloudyBlue.ToString()),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontSize = StyleManager.GetAppResource<double>(Theme.Sizes.FontSize_15.ToString()),
                InputTransparent = true
            };
            labelButton.SetBinding(Label.TextProperty, DisplayedValueProperty.PropertyName);

            // It is added to the grid after the label, so it lies on top in the same cell and
            // takes the tap. Its opacity is 0.1 on iOS and 0 on Android and Windows Phone, so the
            // label underneath stays visible.
            var timePicker = new ExtendedTimePicker
            {
                BindingContext = this,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Opacity = Device.OnPlatform<double>(0.1, 0, 0),
                BackgroundColor = Color.Transparent,
                TextColor = StyleManager.GetAppResource<Color>(Theme.Colors.darktwo.ToString())
            };
            // Two-way here so a time chosen in the picker is written into this control's Time,
            // which then updates the label.
            timePicker.SetBinding(TimePicker.TimeProperty, TimeProperty.PropertyName, BindingMode.TwoWay);
            _timePicker = timePicker;

            var grid = new Grid();
            grid.Children.Add(labelButton, 0, 0);
            grid.Children.Add(_timePicker, 0, 0);

            GestureRecognizers.Add(viewTapReconizer);

            Content = grid;
        }

        private void UpdateSourceFromPicker()
        {
            // The escaped colon gives two-digit hours and minutes, so 9 h 5 min becomes "09:05".
            // Any whole days are dropped, so 1 day 2 h becomes "02:00".
            DisplayedValue = Time.ToString("hh\\:mm");
        }
    }
}
