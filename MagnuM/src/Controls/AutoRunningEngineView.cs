/*
 * Builds a settings panel with two toggled sections: an engine duration slider and a schedule
 * list. Each section is revealed by a sliding overlay, not by changing visibility. The two
 * switches bind to this view's own IsOpenedState and IsOpenedScheduleState. The slider, schedule
 * list and add-action row bind to the BindingContext inherited from outside. OnPropertyChanged
 * turns each state change into an animation: the accordion stack slides down off the engine
 * settings, and a cover box slides off the schedule settings. The accordion stack exists only once
 * AccordionContent is set, and one-shot size handlers finish the first-layout setup.
 */
using System;
using MagnuM.Resources;
using Strings = MagnuM.Resources.Strings;
using Xamarin.Forms;
using NControl.Controls;
using MagnuM.ViewModels;
using MagnuM.Helpers;
using MagnuM.Controls.Accordion;
using MagnuM.Converters;
using MagnuM.ProjConstants;

namespace MagnuM.Controls
{
    public class AutoRunningEngineView : ContentView
    {
        #region MEMBERS

        /// <summary>
        /// Holds the duration slider; it shares main grid row 1 with the accordion stack, so it
        /// shows only while that stack is translated down.
        /// </summary>
        private StackLayout _settingsEngineLayout;
        /// <summary>
        /// Schedule rows plus the add-action row; its measured Height sets how far the cover box
        /// slides.
        /// </summary>
        private StackLayout _settingsScheduleLayout;
        /// <summary>
        /// Two auto-height rows: row 0 holds the duration toggle, and row 1 is shared by the engine
        /// settings and the accordion stack.
        /// </summary>
        private Grid _mainGrid;
        private Grid _scheduleGrid;
        private StackLayout _scheduleCell;
        /// <summary>
        /// Null until AccordionContent is first set, and rebuilt on each later change; both
        /// branches of AnimationForEngineCell dereference it.
        /// </summary>
        private StackLayout _stackAccordionSchedule;
        /// <summary>
        /// Opaque box in the same grid cell as _settingsScheduleLayout, covering it while the
        /// schedule switch is off.
        /// </summary>
        private BoxView _scheduleHideBox;

        public AutoRunningEngineView()
        {
            BuildContent();
            // One-shot handler: it shows _scheduleGrid on the first size change and then
            // unsubscribes itself.
            SizeChanged += EngineViewSizeChanged;
        }

        #endregion

        #region BINDING PROPERTIES

        /// <summary>
        /// Defaults to TwoWay, so a toggle of the internal switch also flows back to any binding
        /// set on this property from outside.
        /// </summary>
        public static readonly BindableProperty IsOpenedStateProperty = BindableProperty.Create(
            nameof(IsOpenedState),
            typeof(bool),
            typeof(AutoRunningEngineView),
            false,
            BindingMode.TwoWay);

        public static readonly BindableProperty IsOpenedScheduleStateProperty = BindableProperty.Create(
            nameof(IsOpenedScheduleState),
            typeof(bool),
            typeof(AutoRunningEngineView),
            false,
            BindingMode.TwoWay);

        public static readonly BindableProperty AccordionContentProperty = BindableProperty.Create(
            nameof(AccordionContent),
            typeof(AccordionLayout),
            typeof(AutoRunningEngineView),
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                var view = (AutoRunningEngineView) bindable;
                // Clearing the old stack detaches AccordionContent and _scheduleGrid from it, so
                // the same _scheduleGrid can be placed in the new stack below.
                if (view._stackAccordionSchedule != null)
                {
                    view._stackAccordionSchedule.Children.Clear();
                    view._mainGrid.Children.Remove(view._stackAccordionSchedule);
                }
                var stackLayout = new StackLayout
                {
                    Spacing = 0,
                    VerticalOptions = LayoutOptions.Start,
                    Children =
                    {
                        view.AccordionContent,
                        view._scheduleGrid,
                    }
                };

                // Each new AccordionContent value replaces the earlier stack in row 1.
                view._stackAccordionSchedule = stackLayout;

                // Goes in row 1 on top of _settingsEngineLayout, so the engine settings stay
                // covered until AnimationForEngineCell moves the stack down.
                view._mainGrid.Children.Add(
                    view._stackAccordionSchedule,
                    0, 1, 1, 2);
            });

        public bool IsOpenedState
        {
            get => (bool) GetValue(IsOpenedStateProperty);

            set => SetValue(IsOpenedStateProperty, value);
        }

        public bool IsOpenedScheduleState
        {
            get => (bool) GetValue(IsOpenedScheduleStateProperty);

            set => SetValue(IsOpenedScheduleStateProperty, value);
        }

        public AccordionLayout AccordionContent
        {
            get => (AccordionLayout) GetValue(AccordionContentProperty);

            set => SetValue(AccordionContentProperty, value);
        }

        #endregion

        #region METHODS

        private void BuildContent()
        {
            _mainGrid = new Grid
            {
                RowDefinitions = new RowDefinitionCollection
                {
                    {new RowDefinition {Height = GridLength.Auto}},
                    {new RowDefinition {Height = GridLength.Auto}}
                },
                Margin = new Thickness(0, 0, 0, 50)
            };

            var header = new Label
            {
                Text = Strings.General.DurationOfOperationEngine,
                TextColor = StyleManager.GetAppResource<Color>("white"),
                FontSize = StyleManager.GetAppResource<double>("FontSize_15"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontFamily = Styles.FontMyriadProRegular
            };

            var durationOfOperationSwitch = new ExtendedSwitch
            {
                OnTintColor = StyleManager.GetAppResource<Color>("ToggleOnColor"),
                TintColor = StyleManager.GetAppResource<Color>("ToggleOffColor"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                BindingContext = this
            };

            // BindingContext = this makes the switch bind to this view's IsOpenedState rather than
            // to the view model; toggling it reaches OnPropertyChanged and starts the engine
            // animation.
            durationOfOperationSwitch.SetBinding(Switch.IsToggledProperty, "IsOpenedState");

            StackLayout durationOfOperationCell = new StackLayout
            {
                Spacing = 0,
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(16, 12, 16, 0),
                Children =
                {
                    header,
                    durationOfOperationSwitch
                },
            };

            // Both builders must run here: _settingsEngineLayout is added to row 1 just below, and
            // _settingsScheduleLayout is used when _scheduleGrid and the cover box are built.
            CreateSettingsForEngine();

            CreateSettingsForSchedule();

            _mainGrid.Children.Add(durationOfOperationCell, 0, 1, 0, 1);
            _mainGrid.Children.Add(_settingsEngineLayout, 0, 1, 1, 2);

            var scheduleHeader = new Label
            {
                Text = Strings.General.ScheduleSettings,
                TextColor = StyleManager.GetAppResource<Color>("white"),
                FontSize = StyleManager.GetAppResource<double>("FontSize_15"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontFamily = Styles.FontMyriadProRegular
            };

            var scheduleSwitch = new ExtendedSwitch
            {
                OnTintColor = StyleManager.GetAppResource<Color>("ToggleOnColor"),
                TintColor = StyleManager.GetAppResource<Color>("ToggleOffColor"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                BindingContext = this
            };

            scheduleSwitch.SetBinding(Switch.IsToggledProperty, "IsOpenedScheduleState");

            _scheduleCell = new StackLayout
            {
                Spacing = 0,
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(16, 12, 16, 0),
                VerticalOptions = LayoutOptions.StartAndExpand,
                Children =
                {
                    scheduleHeader,
                    scheduleSwitch
                },
            };

            // Starts hidden until EngineViewSizeChanged shows it after the first layout. It is not
            // added to _mainGrid here; it reaches the screen only inside the accordion stack built
            // when AccordionContent is set.
            _scheduleGrid = new Grid
            {
                VerticalOptions = LayoutOptions.Start,
                IsVisible = false,
                RowDefinitions =
                {
                    {new RowDefinition {Height = GridLength.Auto}},
                    {new RowDefinition {Height = GridLength.Auto}}
                }
            };

            // The height is read before any layout pass, and the closing branch of
            // AnimationForScheduleCell sets it again from the measured layout. The background
            // matches the add-action row so the covered area looks empty.
            _scheduleHideBox = new BoxView
            {
                BackgroundColor = StyleManager.GetAppResource<Color>("darktwo"),
                HeightRequest = _settingsScheduleLayout.Height,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            _scheduleGrid.Children.Add(_scheduleCell, 0, 1, 0, 1);
            _scheduleGrid.Children.Add(_settingsScheduleLayout, 0, 1, 1, 2);
            // Shares row 1 with the schedule settings; added last, the box is drawn over them.
            _scheduleGrid.Children.Add(_scheduleHideBox, 0, 1, 1, 2);
            Content = _mainGrid;
        }

        private void CreateSettingsForEngine()
        {
            _settingsEngineLayout = new StackLayout
            {
                Spacing = 0,
                Margin = new Thickness(16, 0, 16, 0),
                VerticalOptions = LayoutOptions.Start
            };

            // No BindingContext is set, so these bindings resolve against the context inherited
            // from this view. The lower bound and first range both take MinMinutesValue, and the
            // upper bound and second range both take MaxMinutesValue.
            var rangedSliderView = new RangedSliderView();

            rangedSliderView.SetBinding(RangedSliderView.MinimalValueProperty, "MinMinutesValue");
            rangedSliderView.SetBinding(RangedSliderView.FirstRangeProperty, "MinMinutesValue");
            rangedSliderView.SetBinding(RangedSliderView.MaximalValueProperty, "MaxMinutesValue");
            rangedSliderView.SetBinding(RangedSliderView.SecondRangeProperty, "MaxMinutesValue");

            // Only the slider position writes back to EngineWorkDuration; VisualValue shows the
            // same value one-way through the format string.
            rangedSliderView.SetBinding(
                RangedSliderView.SliderPositionProperty,
                "EngineWorkDuration",
                BindingMode.TwoWay);

            rangedSliderView.SetBinding(
                RangedSliderView.VisualValueProperty,
                "EngineWorkDuration",
                converter: null,
                stringFormat: Strings.General.EvenStringFormat);

            rangedSliderView.SetBinding(
                RangedSliderView.UnitProperty,
                "EngineWorkDurationUnits",
                converter: new EUnitsConverter());

            _settingsEngineLayout.Children.Add(rangedSliderView);
        }

        private void CreateSettingsForSchedule()
        {
            // The left margin is 16 and the right is 0; the separator below offsets the left
            // margin.
            _settingsScheduleLayout = new StackLayout
            {
                Spacing = 0,
                Margin = new Thickness(16, 0, 0, 0),
                VerticalOptions = LayoutOptions.Start,
            };

            // One-shot handler that places the accordion stack once real heights are known.
            _settingsScheduleLayout.SizeChanged += _settingslayoutSizeChanged;

            var addActionImage = new Image
            {
                Source = "schedule_add",
                Margin = new Thickness(0, 0, 10, 0),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };

            var clickableContent = new ClickableContentView { Content = addActionImage };
            // Tapping the image runs AddActionCommand from the inherited context.
            clickableContent.SetBinding(ClickableContentView.CommandProperty, "AddActionCommand");

            var addActionHeader = new Label
            {
                Text = Strings.General.AddAction,
                TextColor = StyleManager.GetAppResource<Color>("cloudyBlue"),
                FontSize = StyleManager.GetAppResource<double>("FontSize_15"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontFamily = Styles.FontMyriadProRegular
            };

            var nestedStackLayout =
                new StackLayout
                {
                    Spacing = 8,
                    Margin = new Thickness(0, 0, 0, 16),
                    BackgroundColor = StyleManager.GetAppResource<Color>("darktwo"),
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Start,
                    Children =
                    {
                        clickableContent,
                        addActionHeader
                    },
                };
            // The whole add-action row is hidden while CanAddNewScheduleItem is false.
            nestedStackLayout.SetBinding(IsVisibleProperty, "CanAddNewScheduleItem");

            // The -16 left margin cancels the layout's 16 left margin, so the line reaches the
            // left edge.
            var headerSeparator = new BoxView
            {
                BackgroundColor = StyleManager.GetAppResource<Color>("dark"),
                HeightRequest = 1,
                Margin = new Thickness(-16, 0, 0, 0)
            };

            // Creates one ScheduleCellView for each ScheduleCellViewModel in ScheduleItems.
            var repeaterControl = new RepeaterControl<ScheduleCellViewModel>
            {
                ItemTemplate = new DataTemplate(typeof(ScheduleCellView))
            };

            repeaterControl.SetBinding(RepeaterControl<ScheduleCellViewModel>.ItemsSourceProperty, "ScheduleItems");

            // Order on screen: schedule rows, then the add-action row, then the separator.
            _settingsScheduleLayout.Children.Add(repeaterControl);
            _settingsScheduleLayout.Children.Add(nestedStackLayout);
            _settingsScheduleLayout.Children.Add(headerSeparator);
        }

        /// <summary>
        /// Translation does not change layout size, so after the slide the same height is added as
        /// a bottom margin. That margin makes row 1 grow and keeps the moved stack from overlapping
        /// what follows. Example: with an engine layout 120 high, the stack moves down 120 and
        /// gains a 120 bottom margin; closing returns both to 0. Callers do not await this method,
        /// and the margin changes only after the slide finishes.
        /// </summary>
        private async void AnimationForEngineCell()
        {
            if (IsOpenedState)
            {
                await _stackAccordionSchedule.TranslateTo(0, _settingsEngineLayout.Height, AppConstants.ANIMATION_DURATION);
                _stackAccordionSchedule.Margin = new Thickness(0, 0, 0, _settingsEngineLayout.Height);
            }
            else
            {
                await _stackAccordionSchedule.TranslateTo(0, 0, AppConstants.ANIMATION_DURATION);
                _stackAccordionSchedule.Margin = new Thickness(0, 0, 0, 0);
            }
        }

        private async void AnimationForScheduleCell()
        {
            if (IsOpenedScheduleState)
            {
                // Opening slides the cover down by the settings height, reserves that height as a
                // bottom margin, and only then hides the box.
                await _scheduleHideBox.TranslateTo(0, _settingsScheduleLayout.Height, AppConstants.ANIMATION_DURATION);
                _scheduleHideBox.Margin = new Thickness(0, 0, 0, _settingsScheduleLayout.Height);
                _scheduleHideBox.IsVisible = false;
            }
            else
            {
                await _scheduleHideBox.TranslateTo(0, 0, AppConstants.ANIMATION_DURATION);
                _scheduleHideBox.Margin = new Thickness(0, 0, 0, 0);
                // Re-reads the measured height so the cover matches the current number of schedule
                // rows before it is shown again.
                _scheduleHideBox.HeightRequest = _settingsScheduleLayout.Height;
                _scheduleHideBox.IsVisible = true;
            }
        }

        private void EngineViewSizeChanged(object sender, EventArgs e)
        {
            _scheduleGrid.IsVisible = true;
            SizeChanged -= EngineViewSizeChanged;
        }

        /// <summary>
        /// Runs once after the schedule layout is first measured. It places the accordion stack for
        /// the starting IsOpenedState now that _settingsEngineLayout.Height is known.
        /// </summary>
        private void _settingslayoutSizeChanged(object sender, EventArgs e)
        {
            AnimationForEngineCell();
            _settingsScheduleLayout.SizeChanged -= _settingslayoutSizeChanged;
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Only the two state properties start animations; any other property name just passes
            // through the base call.
            if (propertyName == IsOpenedStateProperty.PropertyName)
            {
                AnimationForEngineCell();
            }

            if (propertyName == IsOpenedScheduleStateProperty.PropertyName)
            {
                AnimationForScheduleCell();
            }
        }

        #endregion
    }
}
