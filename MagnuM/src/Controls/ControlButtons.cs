/*
 * Lays out three buttons, each driven by a state value, in a three-by-three grid and sends every
 * tap to one shared command. Each of the three state properties is bound into the matching
 * button's ControlState through a binding whose source is this control. The change callback of
 * each state property also copies the new value into that button's CommandParameter. Every button
 * gets its own Command that forwards its argument to MainButtonsCommand, so a consumer binds a
 * single ICommand for all three buttons.
 */
using MagnuM.Controls.MainButtons;
using MagnuM.Enums;
using MagnuM.Helpers;
using Xamarin.Forms;

namespace MagnuM.Controls
{
    public class ControlButtons : ContentView
    {
        /// <summary>
        /// State of the central button, Empty by default and TwoWay unless a binding says
        /// otherwise. Its callback copies each new value into the central button's
        /// CommandParameter. Xamarin.Forms does not raise that callback for the default value, so
        /// until the first change this control does not set that parameter.
        /// </summary>
        public static readonly BindableProperty MainButtonCenterStateProperty = BindableProperty.Create(nameof(MainButtonCenterState),
                                                                                                        typeof(ECarExecuteCommand),
                                                                                                        typeof(ControlButtons),
                                                                                                        ECarExecuteCommand.Empty,
                                                                                                        BindingMode.TwoWay,
                                                                                                        propertyChanged: HandleCentralButtonStateChanged);

        /// <summary>
        /// The left and right states follow the same pattern as the central one, and each feeds
        /// only its own button's CommandParameter through its own callback.
        /// </summary>
        public static readonly BindableProperty MainButtonLeftStateProperty = BindableProperty.Create(nameof(MainButtonLeftState),
                                                                                                      typeof(ECarExecuteCommand),
                                                                                                      typeof(ControlButtons),
                                                                                                      ECarExecuteCommand.Empty,
                                                                                                      BindingMode.TwoWay,
                                                                                                      propertyChanged: HandleLeftButtonStateChanged);

        public static readonly BindableProperty MainButtonRightStateProperty = BindableProperty.Create(nameof(MainButtonRightState),
                                                                                                       typeof(ECarExecuteCommand),
                                                                                                       typeof(ControlButtons),
                                                                                                       ECarExecuteCommand.Empty,
                                                                                                       BindingMode.TwoWay,
                                                                                                       propertyChanged: HandleRightButtonStateChanged);

        /// <summary>
        /// Single command shared by all three buttons. It may be null: each button's forwarding
        /// Command calls it through a null-conditional, so a tap is then dropped.
        /// </summary>
        public static readonly BindableProperty MainButtonsCommandProperty =
            BindableProperty.Create(nameof(MainButtonsCommand),
                                    typeof(System.Windows.Input.ICommand),
                                    typeof(ControlButtons),
                                    null,
                                    BindingMode.TwoWay);

        //custom buttons
        private MainButtonSideContentControl _leftButton;
        /// <summary>
        /// The buttons are created once in the constructor and then only read. The static change
        /// callbacks reach the buttons through these fields.
        /// </summary>
        private MainButtonCenterContentControl _centralButton;
        private MainButtonSideContentControl _rightButton;

        public ControlButtons()
        {
            Padding = new Thickness(10);
            var grid = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
            // Star weights of 0.2, 0.6 and 0.2 split the height 20/60/20. The side buttons sit in
            // the middle 60% band, while the central button spans all three rows and is taller.
            grid.RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(0.2, GridUnitType.Star)
            });
            grid.RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(0.6, GridUnitType.Star)
            });
            grid.RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(0.2, GridUnitType.Star)
            });
            grid.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = GridLength.Star
            });
            // Device.OnPlatform takes iOS, Android and Windows Phone values in that order. The
            // middle column is therefore an equal star share on iOS and Windows Phone. On Android
            // it sizes to the central button, and the two side columns split the width that
            // remains.
            grid.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = Device.OnPlatform(GridLength.Star, GridLength.Auto, GridLength.Star)
            });
            grid.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = GridLength.Star
            });

            // BindingContext = this lets the binding path name this control's own state property.
            // The lambda reads MainButtonsCommand when it runs, so assigning a new
            // MainButtonsCommand later still takes effect without rebuilding the buttons.
            _leftButton = new MainButtonSideContentControl(EMainButtonSide.LeftButton) { BindingContext = this, Command = new Command(obj => MainButtonsCommand?.Execute(obj)) };
            _leftButton.SetBinding(MainButtonSideContentControl.ControlStateProperty, nameof(MainButtonLeftState));

            _centralButton = new MainButtonCenterContentControl { BindingContext = this, Command = new Command(obj => MainButtonsCommand?.Execute(obj)) };
            _centralButton.SetBinding(MainButtonCenterContentControl.ControlStateProperty, nameof(MainButtonCenterState));

            _rightButton = new MainButtonSideContentControl(EMainButtonSide.RightButton) { BindingContext = this, Command = new Command(obj => MainButtonsCommand?.Execute(obj)) };
            _rightButton.SetBinding(MainButtonSideContentControl.ControlStateProperty, nameof(MainButtonRightState));

            // Grid.Children.Add(view, left, right, top, bottom) uses exclusive end indices. The
            // left button goes in column 0, row 1. The central button goes in column 1, rows 0 to
            // 2. The right button goes in column 2, row 1.
            grid.Children.Add(_leftButton, 0, 1, 1, 2);
            grid.Children.Add(_centralButton, 1, 2, 0, 3);
            grid.Children.Add(_rightButton, 2, 3, 1, 2);

            Content = grid;
        }

        public ECarExecuteCommand MainButtonCenterState
        {
            get { return (ECarExecuteCommand)GetValue(MainButtonCenterStateProperty); }
            set { SetValue(MainButtonCenterStateProperty, value); }
        }

        public ECarExecuteCommand MainButtonLeftState
        {
            get { return (ECarExecuteCommand)GetValue(MainButtonLeftStateProperty); }
            set { SetValue(MainButtonLeftStateProperty, value); }
        }

        public ECarExecuteCommand MainButtonRightState
        {
            get { return (ECarExecuteCommand)GetValue(MainButtonRightStateProperty); }
            set { SetValue(MainButtonRightStateProperty, value); }
        }

        public System.Windows.Input.ICommand MainButtonsCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(MainButtonsCommandProperty); }
            set { SetValue(MainButtonsCommandProperty, value); }
        }

        /// <summary>
        /// Runs on every change of MainButtonCenterState, including changes pushed by a binding.
        /// The cast holds because the property is registered on ControlButtons. For example,
        /// changing the state from Empty to a value X makes X the central button's
        /// CommandParameter.
        /// </summary>
        private static void HandleCentralButtonStateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (ControlButtons)bindable;
            control._centralButton.CommandParameter = newValue;
        }

        /// <summary>
        /// Same as the central handler, but it updates only the left button.
        /// </summary>
        private static void HandleLeftButtonStateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (ControlButtons)bindable;
            control._leftButton.CommandParameter = newValue;
        }

        /// <summary>
        /// Same as the central handler, but it updates only the right button.
        /// </summary>
        private static void HandleRightButtonStateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (ControlButtons)bindable;
            control._rightButton.CommandParameter = newValue;
        }
    }
}
