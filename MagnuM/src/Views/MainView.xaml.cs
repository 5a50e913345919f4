/*
 * Animates a main screen between four states: all menus closed, left menu open, right menu open,
 * or a state bar open with the car image rotated. Setting the bindable MainViewState runs
 * UpdateStateWithAnimation, which chooses animations from the old and new values and runs each
 * group at once with Task.WhenAll. The size-changed handler records the car's starting bounds and
 * applies the current state without animation. Until that handler has run once, state changes only
 * store the value and animate nothing. The car's target rectangles are computed from the layout's
 * current size each time they are needed.
 */
using MagnuM.Converters;
using MagnuM.Enums;
using MagnuM.ProjConstants;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MagnuM.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainView : BaseContentView
    {
        /// <summary>
        /// The car's bounds in the all-closed state; the car animates back to this rectangle on
        /// closing.
        /// </summary>
        private Rectangle _originalLayout;

        /// <summary>
        /// Becomes true after the first size change, once real sizes exist for computing target
        /// bounds.
        /// </summary>
        private bool _layoutSizeMeasured;

        public MainView ()
        {
            InitializeComponent();

            // Measuring and state placement both depend on this handler, so nothing is positioned
            // before the layout has a size.
            _absoluteLayout.SizeChanged += OnAbslouteLayoutSizeChanged;
        }

        #region -- MainViewState property --

        public EMainViewState MainViewState
        {
            get => (EMainViewState)GetValue(MainViewStateProperty);
            set => SetValue(MainViewStateProperty, value);
        }

        /// <summary>
        /// Defaults to AllMenuClosed, and its change callback starts the transition animation.
        /// </summary>
        public static readonly BindableProperty MainViewStateProperty = BindableProperty.Create("MainViewState",
            typeof(EMainViewState),
            typeof(MainView),
            EMainViewState.AllMenuClosed,
            BindingMode.OneWay, null, MainViewStateChanged);

        /// <summary>
        /// The callback does not wait for the async void animation, so a new state can be set while
        /// an earlier transition is still running.
        /// </summary>
        private static void MainViewStateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((MainView)bindable).UpdateStateWithAnimation((EMainViewState)oldValue, (EMainViewState)newValue);
        }

        #endregion

        #region -- Private helpers --

        /// <summary>
        /// Moves the view straight to the final look of the current state, which covers both
        /// resizes and a state set before the first measurement.
        /// </summary>
        private void OnAbslouteLayoutSizeChanged(object sender, EventArgs args)
        {
            // Both menus sit one full layout height above the view, off screen; a menu that is
            // open gets 0 below.
            _leftMenuBar.TranslationY = -_absoluteLayout.Height;
            _rightMenuBar.TranslationY = -_absoluteLayout.Height;

            // Captures the car's bounds from the proportional XAML layout before any state change
            // moves it, and again on a resize only while no state has moved it.
            // AnimateCarToOriginalStateAsync returns to these, so this must run before a state is
            // applied below.
            if (!_layoutSizeMeasured || MainViewState == EMainViewState.AllMenuClosed)
                _originalLayout = new Rectangle(_car.X, _car.Y, _car.Width, _car.Height);

            _layoutSizeMeasured = true;

            switch (MainViewState)
            {
                case EMainViewState.LeftMenuOpen:
                    // Layout moves the car at once, and SetLayoutBounds keeps it there on later
                    // layout passes; flags None makes the rectangle absolute rather than
                    // proportional.
                    _car.Layout(CalcCarForLeftSideBarBounds());
                    AbsoluteLayout.SetLayoutBounds(_car, CalcCarForLeftSideBarBounds());
                    AbsoluteLayout.SetLayoutFlags(_car, AbsoluteLayoutFlags.None);

                    _leftMenuBar.TranslationY = 0;

                    _buttons.TranslationY = _buttons.Height;

                    _fadeStack.Opacity = 0;

                    break;
                case EMainViewState.RightMenuOpen:
                    _car.Layout(CalcCarForRightSideBarBounds());
                    AbsoluteLayout.SetLayoutBounds(_car, CalcCarForRightSideBarBounds());
                    AbsoluteLayout.SetLayoutFlags(_car, AbsoluteLayoutFlags.None);

                    _rightMenuBar.TranslationY = 0;

                    _buttons.TranslationY = _buttons.Height;

                    _fadeStack.Opacity = 0;

                    break;
                // The bounds are set before the rotation, since the rectangle is sized for the car
                // once it is turned.
                case EMainViewState.StateBarOpen:
                    _car.Layout(CalcCarForRotatedStateBounds());
                    AbsoluteLayout.SetLayoutBounds(_car, CalcCarForRotatedStateBounds());
                    AbsoluteLayout.SetLayoutFlags(_car, AbsoluteLayoutFlags.None);

                    _car.Rotation = -90;

                    _stateBar.TranslationY = 0;

                    _fadeStack.Opacity = 0;

                    break;
            }
        }

        /// <summary>
        /// Returns early before the first measurement, because every target rectangle would be
        /// built from zero sizes; OnAbslouteLayoutSizeChanged applies the state later.
        /// </summary>
        private async void UpdateStateWithAnimation(EMainViewState oldValue, EMainViewState newValue)
        {
            if (!_layoutSizeMeasured) return;

            switch (newValue)
            {
                case EMainViewState.AllMenuClosed:
                    // Only the menu that was open is slid back up; the last branch handles any
                    // other old state by turning the car back and moving the state bar to its
                    // start position.
                    if (oldValue == EMainViewState.LeftMenuOpen)
                        await Task.WhenAll(
                            AnimateSidebarAsync(_leftMenuBar, -_absoluteLayout.Height),
                            AnimateCarToOriginalStateAsync(),
                            RunAppearAnimation(),
                            _fadeStack.FadeTo(1, 190, Easing.CubicIn)
                        );
                    else if (oldValue == EMainViewState.RightMenuOpen)
                        await Task.WhenAll(
                            AnimateSidebarAsync(_rightMenuBar, -_absoluteLayout.Height),
                            AnimateCarToOriginalStateAsync(),
                            RunAppearAnimation(),
                            _fadeStack.FadeTo(1, 190, Easing.CubicIn)
                        );
                    else await Task.WhenAll(
                            AnimateCarRotateAsync(0),
                            AnimateStatusBarAsync(AppConstants.STATEBAR_START_POSITION_Y),
                            AnimateCarToOriginalStateAsync(),
                            RunAppearAnimation(),
                            _fadeStack.FadeTo(1, 190, Easing.CubicIn)
                        );
                    break;
                case EMainViewState.StateBarOpen:
                    // This is an already finished task, so WhenAll still works when no side menu
                    // needs hiding.
                    Task hideSideMenuTask = Task.FromResult(0);
                    if (oldValue == EMainViewState.LeftMenuOpen)
                        hideSideMenuTask = AnimateSidebarAsync(_leftMenuBar, -_absoluteLayout.Height);
                    else if (oldValue == EMainViewState.RightMenuOpen)
                        hideSideMenuTask = AnimateSidebarAsync(_rightMenuBar, -_absoluteLayout.Height);

                    await Task.WhenAll(
                            hideSideMenuTask,
                            AnimateCarRotateAsync(-90),
                            AnimateStatusBarAsync(0),
                            AnimateCarForRotatedStateAsync(),
                            RunAppearAnimation(),
                            _fadeStack.FadeTo(0, 190, Easing.CubicIn)
                    );
                    break;
                case EMainViewState.LeftMenuOpen:
                    // From the other menu this takes two steps: first the right menu closes and
                    // the car returns, and then the else branch below opens the left menu.
                    if (oldValue == EMainViewState.RightMenuOpen)
                        await Task.WhenAll(
                            AnimateSidebarAsync(_rightMenuBar, -_absoluteLayout.Height),
                            AnimateCarToOriginalStateAsync()
                        );
                    // From the state bar, the car turns back and the bar leaves while the left
                    // menu opens, all at the same time.
                    if (oldValue == EMainViewState.StateBarOpen)
                        await Task.WhenAll(
                            AnimateCarRotateAsync(0),
                            AnimateStatusBarAsync(AppConstants.STATEBAR_START_POSITION_Y),
                            AnimateSidebarAsync(_leftMenuBar, 0),
                            AnimateCarForLeftSideBarAsync(),
                            RunDisappearAnimation(),
                            _fadeStack.FadeTo(0, 190, Easing.CubicIn)
                        );
                    else await Task.WhenAll(
                            AnimateSidebarAsync(_leftMenuBar, 0),
                            AnimateCarForLeftSideBarAsync(),
                            RunDisappearAnimation(),
                            _fadeStack.FadeTo(0, 190, Easing.CubicIn)
                        );
                    break;
                case EMainViewState.RightMenuOpen:
                    // This mirrors the left-menu case, with the other side's menu closed first.
                    if (oldValue == EMainViewState.LeftMenuOpen)
                        await Task.WhenAll(
                            AnimateSidebarAsync(_leftMenuBar, -_absoluteLayout.Height),
                            AnimateCarToOriginalStateAsync()
                        );
                    if (oldValue == EMainViewState.StateBarOpen)
                        await Task.WhenAll(
                            AnimateCarRotateAsync(0),
                            AnimateStatusBarAsync(AppConstants.STATEBAR_START_POSITION_Y),
                            AnimateSidebarAsync(_rightMenuBar, 0),
                            AnimateCarForRightSideBarAsync(),
                            RunDisappearAnimation(),
                            _fadeStack.FadeTo(0, 190, Easing.CubicIn)
                        );
                    else await Task.WhenAll(
                            AnimateSidebarAsync(_rightMenuBar, 0),
                            AnimateCarForRightSideBarAsync(),
                            RunDisappearAnimation(),
                            _fadeStack.FadeTo(0, 190, Easing.CubicIn)
                        );
                    break;
            }
        }

        private Task RunAppearAnimation()
        {
            return _buttons.TranslateTo(0, 0, AppConstants.ANIMATION_DURATION, Easing.Linear);
        }
        private Task RunDisappearAnimation()
        {
            // Slides the buttons down by their own height, out of sight below their resting place.
            return _buttons.TranslateTo(0, _buttons.Height, AppConstants.ANIMATION_DURATION, Easing.Linear);
        }

        private async Task AnimateCarToOriginalStateAsync()
        {
            await AnimateCarAsync(_originalLayout);
        }
        private async Task AnimateCarForRotatedStateAsync()
        {
            await AnimateCarAsync(CalcCarForRotatedStateBounds());
        }
        /// <summary>
        /// The width and height are swapped so the car fits once it is turned by -90 degrees. For
        /// example, with a 400×800 layout, a state bar height of 100, buttons 100 tall at Y=700:
        /// newWidth=600, x=-100, y=700-600+100=200, giving (-100,200,600,400). Turned about its
        /// centre (200,400), it fills x 0 to 400 and y 100 to 700, so its bottom edge meets the
        /// buttons.
        /// </summary>
        private Rectangle CalcCarForRotatedStateBounds()
        {
            var newWidth = _absoluteLayout.Height - AppConstants.STATEBAR_HEIGHT - _buttons.Height;
            var x = (_absoluteLayout.Width - newWidth) / 2;
            var y = (_buttons.Y) - newWidth - (_absoluteLayout.Width - newWidth) / 2;
            return new Rectangle(x, y, newWidth, _absoluteLayout.Width);
        }
        private Task AnimateCarForLeftSideBarAsync()
        {
            return AnimateCarAsync(CalcCarForLeftSideBarBounds());
        }
        /// <summary>
        /// Leaves room for the menu on the left and for the bottom row height at the top.
        /// </summary>
        private Rectangle CalcCarForLeftSideBarBounds()
        {
            return new Rectangle(_leftMenuBar.Width, AppConstants.BOTTOM_ROW_HEIGHT, _absoluteLayout.Width - _leftMenuBar.Width,
                _absoluteLayout.Height - AppConstants.BOTTOM_ROW_HEIGHT);
        }
        private Task AnimateCarForRightSideBarAsync()
        {
            return AnimateCarAsync(CalcCarForRightSideBarBounds());
        }
        /// <summary>
        /// Starts at x=0 and stops short of the menu on the right.
        /// </summary>
        private Rectangle CalcCarForRightSideBarBounds()
        {
            return new Rectangle(0, AppConstants.BOTTOM_ROW_HEIGHT, _absoluteLayout.Width - _rightMenuBar.Width,
                _absoluteLayout.Height - AppConstants.BOTTOM_ROW_HEIGHT);
        }

        private Task AnimateCarRotateAsync(double angle)
        {
            return _car.RotateTo(angle, AppConstants.CAR_ROTATION_DURATION);
        }
        /// <summary>
        /// LayoutTo only animates the car's on-screen bounds. Storing them afterwards with flags
        /// None keeps the next layout pass from putting the car back at its proportional XAML
        /// bounds.
        /// </summary>
        private async Task AnimateCarAsync(Rectangle bounds)
        {
            await _car.LayoutTo(bounds, AppConstants.ANIMATION_DURATION, Easing.Linear);
            AbsoluteLayout.SetLayoutBounds(_car, bounds);
            AbsoluteLayout.SetLayoutFlags(_car, AbsoluteLayoutFlags.None);
        }
        private Task AnimateSidebarAsync(ScrollView sideBar, double translationY)
        {
            // The menu is shown before it moves; a menu being hidden stays visible but lies off
            // screen.
            sideBar.IsVisible = true;
            return sideBar.TranslateTo(0, translationY, AppConstants.ANIMATION_DURATION, Easing.Linear);
        }

        private Task AnimateStatusBarAsync(double translationY)
        {
            return _stateBar.TranslateTo(0, translationY, AppConstants.ANIMATION_DURATION, Easing.Linear);
        }

        #endregion
    }
}
