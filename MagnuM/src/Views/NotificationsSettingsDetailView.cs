/*
 * Builds an accordion panel of notification toggles for one notification channel, each row a
 * labelled switch bound by property name to the settings view model. BuildContent loops over the
 * row count; for each row CreateRowSettings makes the switch and a fresh settings layout in the
 * shared _settingslayout field, CreateBindings labels the switch and binds both, and rows marked
 * as having hidden content get a ranged slider from CreateSettingsForNotifications. That order
 * matters, since the two later calls act on whatever layout the field holds at that moment. Each
 * settings layout's height follows its row's toggle, and size changes make the whole view
 * recompute its own height.
 */
using System;
using System.Linq;
using MagnuM.Controls;
using MagnuM.Converters;
using MagnuM.Enums;
using MagnuM.Helpers;
using MagnuM.Resources;
using SettingsToggle = MagnuM.ViewModels.SettingsNotificationsDetailViewModel;
using Strings = MagnuM.Resources.Strings;
using Xamarin.Forms;

namespace MagnuM.Views
{
    public class NotificationsSettingsDetailView : AccordionView
    {
        /// <summary>
        /// Row indices that carry a slider, picked by the notification type's integer value: type 0
        /// gets one at row 1, type 1 at row 3. With only two entries, any other type value makes
        /// the lookup in BuildContent throw IndexOutOfRangeException.
        /// </summary>
        private readonly int[][] numRowWithHiddenContent =
        {
            new[] {1},
            new[] {3}
        };

        private readonly ENotificationType _notificationType;
        /// <summary>
        /// Number of rows to build, taken from the EAccordionElementCount value itself; indices
        /// above 4 fall to the default label in CreateBindings.
        /// </summary>
        private readonly int _notificationSettingsCount;
        private readonly ESettingsUnits _notificationUnits;
        /// <summary>
        /// Settings layout of the row being built; replaced on each pass by CreateRowSettings and
        /// read by CreateBindings and CreateSettingsForNotifications, so after BuildContent it
        /// holds the last row's layout.
        /// </summary>
        private StackLayout _settingslayout;

        public NotificationsSettingsDetailView(EAccordionElementCount count, ESettingsUnits notificationUnits, ENotificationType notificationType)
        {
            _notificationSettingsCount = (int)count;
            _notificationUnits = notificationUnits;
            _notificationType = notificationType;

            // Subscribed before BuildContent so the first layout pass triggers the one-time
            // update.
            SizeChanged += NotificationsSettingsDetailViewSizeChanged;

            BuildContent();
        }

        /// <summary>
        /// Runs on the first size change only: calls OnNeedUpdate once the view has real
        /// dimensions, then detaches itself; later resizes reach OnNeedUpdate only through the
        /// settings layouts' own handlers.
        /// </summary>
        private void NotificationsSettingsDetailViewSizeChanged(object sender, EventArgs e)
        {
            OnNeedUpdate();

            SizeChanged -= NotificationsSettingsDetailViewSizeChanged;
        }

        private void BuildContent()
        {
            // Padding is horizontal only, so no vertical padding has to be added to the height sum
            // in CreateRowSettings.
            var parentLayout = new Grid
            {
                Padding = new Thickness(16, 0, 16, 0),
                ColumnSpacing = 16,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.Start
            };

            // The fixed 30-unit first column stays empty and indents the rows; the star column
            // takes the rest of the width.
            parentLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30, GridUnitType.Absolute) });
            parentLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            
            var contenLayout = new StackLayout { Spacing = 6, VerticalOptions = LayoutOptions.Start };

            for (var i = 0; i < _notificationSettingsCount; i++)
            {
                // Example: with type value 1 the entry is {3}, so only i == 3 gets a slider.
                var needHideContent = numRowWithHiddenContent[(int)_notificationType].Contains(i);

                // Must come before CreateBindings, which binds the new _settingslayout that this
                // call creates.
                var settingsRow = CreateRowSettings(needHideContent);

                CreateBindings(i, settingsRow);

                contenLayout.Children.Add(settingsRow);

                if (needHideContent)
                {
                    CreateSettingsForNotifications(i);
                }

                // Adds the row's settings layout right under its switch; every row gets one, empty
                // unless a slider was added.
                if (_settingslayout != null)
                {
                    contenLayout.Children.Add(_settingslayout);
                }
            }

            // Column 1, row 0; the content stack being the grid's only child is what lets the
            // height handler read it as Children.ElementAt(0).
            parentLayout.Children.Add(contenLayout, 1, 0);

            Content = parentLayout;
        }

        /// <summary>
        /// Labels the switch for row numCurrentView and binds both its IsToggled and the current
        /// settings layout's HeightRequest to the same view-model toggle, the height going through
        /// BoolToHeightHiddenDetailViewContentConverter. The paths name no source, so they resolve
        /// against the inherited BindingContext.
        /// </summary>
        private void CreateBindings(int numCurrentView, LabeledSwitch labeledSwitch)
        {
            switch (numCurrentView)
            {
                case 0:
                    labeledSwitch.Label = Strings.General.AlarmTriggeredNotification;
                    _settingslayout?.SetBinding(HeightRequestProperty, nameof(SettingsToggle.AlarmTriggeredNotifSettingsOn), BindingMode.Default, new BoolToHeightHiddenDetailViewContentConverter());
                    labeledSwitch.SetBinding(LabeledSwitch.IsToggledProperty, nameof(SettingsToggle.AlarmTriggeredNotifSettingsOn));

                    // On Android the layout's visibility is bound to the toggle as well; elsewhere
                    // only the converted height collapses it.
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        _settingslayout?.SetBinding(VisualElement.IsVisibleProperty, nameof(SettingsToggle.AlarmTriggeredNotifSettingsOn));
                    }
                    break;
                case 1:
                    labeledSwitch.Label = Strings.General.GuardOffNotification;
                    _settingslayout?.SetBinding(HeightRequestProperty, nameof(SettingsToggle.GuardOffNotifSettingsOn), BindingMode.Default, new BoolToHeightHiddenDetailViewContentConverter());
                    labeledSwitch.SetBinding(LabeledSwitch.IsToggledProperty, nameof(SettingsToggle.GuardOffNotifSettingsOn));

                    if (Device.RuntimePlatform == Device.Android)
                    {
                        _settingslayout?.SetBinding(VisualElement.IsVisibleProperty, nameof(SettingsToggle.GuardOffNotifSettingsOn));
                    }
                    break;
                case 2:
                    labeledSwitch.Label = Strings.General.BatteryDischargedNotification;
                    _settingslayout?.SetBinding(HeightRequestProperty, nameof(SettingsToggle.BatteryDischargedNotifSettingsOn), BindingMode.Default, new BoolToHeightHiddenDetailViewContentConverter());
                    labeledSwitch.SetBinding(LabeledSwitch.IsToggledProperty, nameof(SettingsToggle.BatteryDischargedNotifSettingsOn));

                    if (Device.RuntimePlatform == Device.Android)
                    {
                        _settingslayout?.SetBinding(VisualElement.IsVisibleProperty, nameof(SettingsToggle.BatteryDischargedNotifSettingsOn));
                    }
                    break;
                case 3:
                    // Row 3 differs by channel: warning zones for voice calls, critical balance for SMS.
                    // Any other type leaves the label and bindings unset.
                    if (_notificationType == ENotificationType.Voice)
                    {
                        labeledSwitch.Label = Strings.General.WarningSensorZonesTriggeredNotification;
                        _settingslayout?.SetBinding(HeightRequestProperty, nameof(SettingsToggle.WarningSensorZonesTriggeredNotifSettingsOn), BindingMode.Default, new BoolToHeightHiddenDetailViewContentConverter());
                        labeledSwitch.SetBinding(LabeledSwitch.IsToggledProperty, nameof(SettingsToggle.WarningSensorZonesTriggeredNotifSettingsOn));

                        if (Device.RuntimePlatform == Device.Android)
                        {
                            _settingslayout?.SetBinding(VisualElement.IsVisibleProperty, nameof(SettingsToggle.WarningSensorZonesTriggeredNotifSettingsOn));
                        }
                    }
                    else if (_notificationType == ENotificationType.SMS)
                    {
                        labeledSwitch.Label = Strings.General.CriticalBalanceNotification;
                        _settingslayout?.SetBinding(HeightRequestProperty, nameof(SettingsToggle.CriticalBalanceNotifSettingsOn), BindingMode.Default, new BoolToHeightHiddenDetailViewContentConverter());
                        labeledSwitch.SetBinding(LabeledSwitch.IsToggledProperty, nameof(SettingsToggle.CriticalBalanceNotifSettingsOn));

                        if (Device.RuntimePlatform == Device.Android)
                        {
                            _settingslayout?.SetBinding(VisualElement.IsVisibleProperty, nameof(SettingsToggle.CriticalBalanceNotifSettingsOn));
                        }
                    }
                    break;
                case 4:
                    labeledSwitch.Label = Strings.General.EngineStartupNotification;
                    _settingslayout?.SetBinding(HeightRequestProperty, nameof(SettingsToggle.EngineStartupNotifSettingsOn), BindingMode.Default, new BoolToHeightHiddenDetailViewContentConverter());
                    labeledSwitch.SetBinding(LabeledSwitch.IsToggledProperty, nameof(SettingsToggle.EngineStartupNotifSettingsOn));

                    if (Device.RuntimePlatform == Device.Android)
                    {
                        _settingslayout?.SetBinding(VisualElement.IsVisibleProperty, nameof(SettingsToggle.EngineStartupNotifSettingsOn));
                    }
                    break;
                // Rows 5 and up reuse the warning sensor zones label and toggle.
                default:
                    labeledSwitch.Label = Strings.General.WarningSensorZonesTriggeredNotification;
                    _settingslayout?.SetBinding(HeightRequestProperty, nameof(SettingsToggle.WarningSensorZonesTriggeredNotifSettingsOn), BindingMode.Default, new BoolToHeightHiddenDetailViewContentConverter());
                    labeledSwitch.SetBinding(LabeledSwitch.IsToggledProperty, nameof(SettingsToggle.WarningSensorZonesTriggeredNotifSettingsOn));

                    if (Device.RuntimePlatform == Device.Android)
                    {
                        _settingslayout?.SetBinding(VisualElement.IsVisibleProperty, nameof(SettingsToggle.WarningSensorZonesTriggeredNotifSettingsOn));
                    }
                    break;
            }
        }

        /// <summary>
        /// Creates the switch for one row and replaces _settingslayout with a new empty layout; the
        /// returned switch stays unlabelled and unbound until CreateBindings runs.
        /// </summary>
        private LabeledSwitch CreateRowSettings(Boolean isNeedHidenContent)
        {
            var settingsRow = new LabeledSwitch();

            _settingslayout = new StackLayout { Spacing = 0 };

            if (isNeedHidenContent)
            {
                // Only layouts that will hold a slider resize the whole view when their own size
                // changes, such as when their bound height follows the toggle.
                _settingslayout.SizeChanged += (sender, e) =>
                {
                    var height = 0.0;

                    // The casts assume BuildContent has already set Content to the grid with the
                    // content stack as its first child.
                    var concreteLayout = (Grid)Content;
                    var concreteSettingsLayout = (StackLayout)concreteLayout.Children.ElementAt(0);

                    foreach (var child in concreteSettingsLayout.Children)
                    {
                        // Sums child heights plus one spacing per child, then removes the extra
                        // trailing spacing: children of 40, 0 and 60 with spacing 6 give 46 + 6 +
                        // 66 - 6 = 112.
                        height += child.Height + concreteSettingsLayout.Spacing;
                    }
                    height -= concreteSettingsLayout.Spacing;

                    // Sets the whole accordion view's height request, not the settings layout's,
                    // before calling OnNeedUpdate.
                    HeightRequest = height;

                    OnNeedUpdate();
                };
            }

            return settingsRow;
        }

        /// <summary>
        /// Adds a ranged slider to the current _settingslayout; the range bindings always apply,
        /// while position, shown value and unit are bound only for Voice at row 1 or SMS at row 3,
        /// otherwise the slider keeps just its range.
        /// </summary>
        private void CreateSettingsForNotifications(int numCurrentView)
        {
            var rangedSliderView = new RangedSliderView();

            // Minimum and first range share MinimalValue, maximum and second range share
            // MaximalValue.
            rangedSliderView.SetBinding(RangedSliderView.MinimalValueProperty, nameof(SettingsToggle.MinimalValue));
            rangedSliderView.SetBinding(RangedSliderView.FirstRangeProperty, nameof(SettingsToggle.MinimalValue));
            rangedSliderView.SetBinding(RangedSliderView.MaximalValueProperty, nameof(SettingsToggle.MaximalValue));
            rangedSliderView.SetBinding(RangedSliderView.SecondRangeProperty, nameof(SettingsToggle.MaximalValue));

            switch (numCurrentView)
            {
                case 1:
                    if (_notificationType == ENotificationType.Voice)
                    {
                        // TwoWay so dragging the slider writes the value back to the view model;
                        // the shown value is bound one way with EvenStringFormat.
                        rangedSliderView.SetBinding(RangedSliderView.SliderPositionProperty, nameof(SettingsToggle.GuardOffNotificationTimeValue), BindingMode.TwoWay);
                        rangedSliderView.SetBinding(RangedSliderView.VisualValueProperty, nameof(SettingsToggle.GuardOffNotificationTimeValue), stringFormat: Strings.General.EvenStringFormat);

                        // Voice rows convert NotificationUnits through EUnitsConverter, while the
                        // SMS row binds CriticalBalanceCurrency directly.
                        rangedSliderView.SetBinding(RangedSliderView.UnitProperty, nameof(SettingsToggle.NotificationUnits), converter: new EUnitsConverter());
                    }
                    break;
                case 3:
                    if (_notificationType == ENotificationType.SMS)
                    {
                        rangedSliderView.SetBinding(RangedSliderView.SliderPositionProperty, nameof(SettingsToggle.CriticalBalanceValue), BindingMode.TwoWay);
                        rangedSliderView.SetBinding(RangedSliderView.VisualValueProperty, nameof(SettingsToggle.CriticalBalanceValue), stringFormat: Strings.General.EvenStringFormat);
                        rangedSliderView.SetBinding(RangedSliderView.UnitProperty, nameof(SettingsToggle.CriticalBalanceCurrency));
                    }
                    break;
            }

            // Runs after CreateRowSettings, so the slider lands in this row's layout and not an
            // earlier one.
            _settingslayout.Children.Add(rangedSliderView);
        }
    }
}
