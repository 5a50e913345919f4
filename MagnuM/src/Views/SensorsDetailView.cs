/*
 * Declares the base type for collapsible views, which lets owners ask to be re-laid out.
 */
using System;
using System.Linq;
using MagnuM.Controls;
using MagnuM.Converters;
using MagnuM.Enums;
using MagnuM.Helpers;
using MagnuM.Resources.Strings;
using Xamarin.Forms;

namespace MagnuM.Views
{
    public class SensorsDetailView : AccordionView
    {
        /// <summary>
        /// When true, every section gets a slider, and section 1 becomes the engine section instead
        /// of the warning-zone section.
        /// </summary>
        private readonly bool _isNeedtHiddenContent;
        /// <summary>
        /// Section count taken from the enum's numeric value; on non-Android platforms it is also
        /// the number of layout passes to wait for before NeedUpdate is raised.
        /// </summary>
        private int _sensorViewCounter;
        private readonly byte _roundDigitsNumber;
        private ESettingsUnits _sensorUnits;
        /// <summary>
        /// Reassigned on each loop pass, so CreateSettingsForSensor must run in the same pass to
        /// fill the right layout.
        /// </summary>
        private StackLayout _settingslayout;

        public SensorsDetailView(EAccordionElementCount count, ESettingsUnits units, byte roundDigitsNumber, bool isHidden)
        {
            _sensorViewCounter = (int) count;
            _sensorUnits = units;
            _roundDigitsNumber = roundDigitsNumber;
            _isNeedtHiddenContent = isHidden;

            // The handler detaches itself, so only the first size change of this view raises
            // NeedUpdate.
            SizeChanged += SensorsDetailViewSizeChanged;

            BuildContent();
        }

        private void SensorsDetailViewSizeChanged(object sender, EventArgs e)
        {
            OnNeedUpdate();
            SizeChanged -= SensorsDetailViewSizeChanged;
        }

        private void InnerGridViewSizeChanged(object sender, EventArgs e)
        {
            var view = (Grid) sender;
            view.MinimumHeightRequest = view.Height;

            view.SizeChanged -= InnerGridViewSizeChanged;
        }

        private void BuildContent()
        {
            // Column 0 is a fixed 30-unit gutter that receives no child; the section stack goes in
            // column 1.
            var grid = new Grid
            {
                Padding = new Thickness(16, 0, 16, 0),
                ColumnSpacing = 16,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.Start
            };
            
            grid.ColumnDefinitions.Add(new ColumnDefinition {Width = new GridLength(30, GridUnitType.Absolute)});
            grid.ColumnDefinitions.Add(new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)});
            
            var stackLayout = new StackLayout
            {
                Spacing = 6,
                VerticalOptions = LayoutOptions.Start
            };
            
            // Declared outside the loop, so every section's handler shares and increments one
            // counter.
            int updateCounter = 0;
            for (int index = 0; index < _sensorViewCounter; index++)
            {
                var labeledSwitch = new LabeledSwitch();
                
                _settingslayout = new StackLayout
                {
                    Spacing = 0
                };

                // Recomputes this view's height from the laid-out section stack whenever any
                // settings layout resizes.
                _settingslayout.SizeChanged += (sender, e) =>
                {
                    double height = 0;
                    // Content is set at the end of BuildContent, before any layout pass fires this
                    // handler. The grid's only child is the section stack.
                    var inneGrid = (Grid) Content;
                    var inneStackLayout = (StackLayout) inneGrid.Children.ElementAt(0);

                    foreach (var child in inneStackLayout.Children)
                    {
                        height += child.Height + inneStackLayout.Spacing;
                    }

                    // The loop adds one spacing too many. Children of height 40, 100 and 40 with
                    // spacing 6 give 46 + 106 + 46 - 6 = 192.
                    height -= inneStackLayout.Spacing;
                    HeightRequest = height;

                    // Android raises NeedUpdate on every resize. Other platforms wait for the
                    // shared counter. With 3 sections, the first two resizes are silent, and the
                    // third and any later ones raise it.
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        OnNeedUpdate();
                        return;
                    }

                    updateCounter++;
                    if (updateCounter >= _sensorViewCounter)
                    {
                        OnNeedUpdate();
                    }
                };
                
                // Index 0 is the main zone and index 1 is the warning or engine zone. Every index
                // of 2 or more repeats the warning-zone bindings.
                switch (index)
                {
                    case 0:
                        // Only the label changes with units; the bindings stay on the main-zone
                        // properties.
                        labeledSwitch.Label = _sensorUnits == ESettingsUnits.Kilometers
                            ? General.GeoZoneSettings
                            : General.MainZoneSettings;

                        _settingslayout.SetBinding(OpacityProperty,
                            new Binding("MainZoneSettingsOn"));

                        _settingslayout.SetBinding(HeightRequestProperty,
                            new Binding("MainZoneSettingsOn", BindingMode.Default,
                                new BoolToHeightHiddenDetailViewContentConverter()));
                        
                        labeledSwitch.SetBinding(LabeledSwitch.IsToggledProperty,
                            new Binding("MainZoneSettingsOn"));

                        break;

                    case 1:
                        // The warning section here also binds IsVisible, which the default case
                        // does not.
                        if (_isNeedtHiddenContent == false)
                        {
                            labeledSwitch.Label = General.WarningZoneSettings;
                            _settingslayout.SetBinding(OpacityProperty,
                                new Binding("WarningZoneSettingsOn"));
                            _settingslayout.SetBinding(HeightRequestProperty,
                                new Binding("WarningZoneSettingsOn",
                                    converter: new BoolToHeightHiddenDetailViewContentConverter()));
                            _settingslayout.SetBinding(IsVisibleProperty,
                                new Binding("WarningZoneSettingsOn"));
                            
                            labeledSwitch.SetBinding(LabeledSwitch.IsToggledProperty,
                                new Binding("WarningZoneSettingsOn"));
                        }
                        else
                        {
                            // No IsToggled binding and no visible switch, so this section's height
                            // and opacity follow the main-zone switch.
                            labeledSwitch.Label = General.TurnOnEngineSettings;

                            _settingslayout.SetBinding(OpacityProperty,
                                new Binding("MainZoneSettingsOn"));
                            _settingslayout.SetBinding(HeightRequestProperty,
                                new Binding("MainZoneSettingsOn",
                                    converter: new BoolToHeightHiddenDetailViewContentConverter()));
                        }

                        break;

                    default:
                        labeledSwitch.Label = General.WarningZoneSettings;

                        _settingslayout.SetBinding(OpacityProperty,
                            new Binding("WarningZoneSettingsOn"));
                        _settingslayout.SetBinding(HeightRequestProperty,
                            new Binding("WarningZoneSettingsOn",
                                converter: new BoolToHeightHiddenDetailViewContentConverter()));

                        labeledSwitch.SetBinding(LabeledSwitch.IsToggledProperty,
                            new Binding("WarningZoneSettingsOn"));

                        break;
                }

                // Identifies the engine section by its label text; this is true only for index 1
                // with the flag set. Its switch is omitted, and CreateSettingsForSensor adds a
                // header label instead.
                var isHiddenZone = labeledSwitch.Label == General.TurnOnEngineSettings;
                if (!isHiddenZone)
                {
                    stackLayout.Children.Add(labeledSwitch);
                }
                
                // Without the flag, the settings layouts stay empty but are still added, and their
                // height bindings still apply.
                if (_isNeedtHiddenContent)
                {
                    CreateSettingsForSensor(index, isHiddenZone);
                }

                stackLayout.Children.Add(_settingslayout);
            }

            grid.Children.Add(stackLayout, 1, 0);
            Content = grid;
        }

        void CreateSettingsForSensor(int numCurrentView, bool isEngineZoneBlock)
        {
            var rangeSlider = new RangedSliderView();
            // Chooses the display format by whether any rounding digits were requested.
            string format = _roundDigitsNumber > 0 ? General.DefaultStringFormat : General.EvenStringFormat;
            
            switch (numCurrentView)
            {
                case 0:
                    // Two-way, so dragging the slider writes the position back to the binding
                    // context.
                    rangeSlider.SetBinding(RangedSliderView.SliderPositionProperty,
                        new Binding("MainZoneSliderPosition", BindingMode.TwoWay));
                        
                        rangeSlider.SetBinding(RangedSliderView.VisualValueProperty,
                            new Binding("MainZoneValue", stringFormat: format));
                    
                    break;

                case 1:
                    // Uses the same flag test as BuildContent, so the slider binds to the values
                    // that match the section's label.
                    if (_isNeedtHiddenContent == false)
                        {
                            rangeSlider.SetBinding(RangedSliderView.SliderPositionProperty,
                                new Binding("WarningZoneSliderPosition", BindingMode.TwoWay));
                            
                            rangeSlider.SetBinding(RangedSliderView.VisualValueProperty,
                                new Binding("WarningZoneValue", stringFormat: format));
                        }
                        else
                        {
                            rangeSlider.SetBinding(RangedSliderView.SliderPositionProperty,
                                new Binding("TurnOnEngineSliderPosition", BindingMode.TwoWay));
                            
                            rangeSlider.SetBinding(RangedSliderView.VisualValueProperty,
                                new Binding("TurnOnEngineValue", stringFormat: format));
                        }

                    break;

                default:
                    rangeSlider.SetBinding(RangedSliderView.SliderPositionProperty,
                        new Binding("WarningZoneSliderPosition", BindingMode.TwoWay));
                    
                        rangeSlider.SetBinding(RangedSliderView.VisualValueProperty,
                            new Binding("WarningZoneValue", stringFormat: format));
                    break;
            }

            // Unit, minimum and maximum are shared, so every section's slider uses the same range
            // and unit.
            rangeSlider.SetBinding(RangedSliderView.UnitProperty,
                new Binding("SensorUnits", converter: new EUnitsConverter()));
            rangeSlider.SetBinding(RangedSliderView.MinimalValueProperty,
                new Binding("MinimalValue"));
            rangeSlider.SetBinding(RangedSliderView.MaximalValueProperty,
                new Binding("MaximalValue"));

            // Stands in for the omitted switch. The bottom margin of 6 matches the section stack's
            // spacing.
            if (isEngineZoneBlock)
            {
                _settingslayout.Children.Add(new Label
                {
                    Text = General.TurnOnEngineSettings,
                    TextColor = StyleManager.GetAppResource<Color>("SensorsDetailViewTextColor"),
                    FontSize = StyleManager.GetAppResource<double>("FontSize_15"),
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Start,
                    FontFamily = Styles.FontMyriadProRegular,
                    Margin = new Thickness(0, 0, 0, 6)
                });
            }

            // Added after the optional header, so the header sits above the slider.
            _settingslayout.Children.Add(rangeSlider);
        }
    }
}
