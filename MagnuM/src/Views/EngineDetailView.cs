/*
 * Builds an AccordionView's content: two switch rows, for engine autorun and autostop. Each row is
 * followed by a settings block whose height, and on Android its visibility, follow the matching
 * enabled flag. When isHidden is true, each block also gets a ranged slider bound to that mode's
 * minimum, maximum and current values. Whenever a settings block resizes, the view's HeightRequest
 * is recomputed from the child heights and OnNeedUpdate is raised. It is also raised once on the
 * view's first own size change.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using MagnuM.Resources.Strings;
using MagnuM.Controls;
using MagnuM.Converters;

namespace MagnuM.Views
{
    public class EngineDetailView : AccordionView
    {
        private readonly bool _isNeedtHiddenContent;
        private readonly int _engineViewCounter;
        private StackLayout _settingslayout;

        public EngineDetailView(bool isHidden)
        {
            // This is the number of rows built, and the resize counter compares against it. Only
            // indices 0 and 1 have cases in the switch statements.
            _engineViewCounter = 2;
            _isNeedtHiddenContent = isHidden;
            this.SizeChanged += EngineDetailViewSizeChanged;
            BuildContent();
        }

        /// <summary>
        /// The handler unsubscribes itself, so this path calls OnNeedUpdate only for the first size
        /// change.
        /// </summary>
        private void EngineDetailViewSizeChanged(object sender, EventArgs e)
        {
            OnNeedUpdate();
            this.SizeChanged -= EngineDetailViewSizeChanged;
        }

        private void BuildContent()
        {
            var mainGrid = new Grid
            {
                Padding = new Thickness(16, 0, 16, 0),
                ColumnSpacing = 16,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.Start
            };
            // Column 0 is a fixed 30-unit gutter that stays empty; the content goes into column 1.
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30, GridUnitType.Absolute) });
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var contentLayout = new StackLayout
            {
                Spacing = 6,
                VerticalOptions = LayoutOptions.Start
            };

            // Both rows' handlers capture this one local through the closure and count
            // settings-layout resizes on non-Android platforms.
            var updateCounter = 0;
            for (var i = 0; i < _engineViewCounter; i++)
            {
                var showSwitch = new LabeledSwitch();
                // The field is reassigned each iteration so CreateSettingsForSensor adds its
                // slider to the current row's block. After the loop it refers to the last row's
                // block.
                _settingslayout = new StackLayout
                {
                    Spacing = 0
                };

                _settingslayout.SizeChanged += OnSettingsLayoutSizeChanged;

                switch (i)
                {
                    case 0:
                        showSwitch.SetBinding(LabeledSwitch.LabelProperty, "EngineUnits", BindingMode.Default, new EUnitsConverter(), General.EngineStartingFormat);
                        _settingslayout.SetBinding(VisualElement.HeightRequestProperty, "IsAutorunEnabled", BindingMode.Default, new BoolToHeightHiddenDetailViewContentConverter());
                        showSwitch.SetBinding(LabeledSwitch.IsToggledProperty, "IsAutorunEnabled");
                        if (Device.RuntimePlatform == Device.Android)
                        {
                            // On Android, visibility is also bound to the flag, and the resize
                            // handler below updates immediately there.
                            _settingslayout.SetBinding(IsVisibleProperty, "IsAutorunEnabled");
                        }
                        break;
                    case 1:
                        showSwitch.SetBinding(LabeledSwitch.LabelProperty, "EngineUnits", BindingMode.Default, new EUnitsConverter(), General.EngineJammingFormat);
                        _settingslayout.SetBinding(HeightRequestProperty, "IsAutostopEnabled", BindingMode.Default, new BoolToHeightHiddenDetailViewContentConverter());
                        showSwitch.SetBinding(LabeledSwitch.IsToggledProperty, "IsAutostopEnabled");
                        if (Device.RuntimePlatform == Device.Android)
                        {
                            _settingslayout.SetBinding(IsVisibleProperty, "IsAutostopEnabled");
                        }
                        break;
                }

                contentLayout.Children.Add(showSwitch);
                if (_isNeedtHiddenContent)
                {
                    CreateSettingsForSensor(i);
                }

                contentLayout.Children.Add(_settingslayout);

                // The handler sums the heights of contentLayout's children plus spacing, then
                // drops one trailing spacing. Example: four children of heights 40, 0, 40, 0 with
                // spacing 6 give 104, minus 6 = 98.
                void OnSettingsLayoutSizeChanged(object sender, EventArgs e)
                {
                    double heigt = 0;
                    // This relies on Content being mainGrid, whose only child is contentLayout.
                    var grid = (Grid)Content;
                    var viewStackLayout = (StackLayout)grid.Children.ElementAt(0);
                    foreach (var view in viewStackLayout.Children)
                    {
                        heigt += view.Height + viewStackLayout.Spacing;
                    }

                    heigt -= viewStackLayout.Spacing;
                    HeightRequest = heigt;

                    if (Device.RuntimePlatform == Device.Android)
                    {
                        OnNeedUpdate();
                        return;
                    }

                    // Off Android, updates wait until the counter reaches the row count of 2. The
                    // counter keeps growing, so every later resize also triggers an update.
                    updateCounter++;
                    if (updateCounter >= _engineViewCounter)
                    {
                        OnNeedUpdate();
                    }
                }
            }

            mainGrid.Children.Add(contentLayout, 1, 0);
            Content = mainGrid;
        }

        /// <summary>
        /// The slider is added to whatever _settingslayout currently holds, so this must run inside
        /// the loop for row numCurrentView.
        /// </summary>
        private void CreateSettingsForSensor(int numCurrentView)
        {
            var rangeSliderView = new RangedSliderView();
            rangeSliderView.SetBinding(RangedSliderView.UnitProperty, "EngineUnits", BindingMode.Default, new EUnitsConverter());

            switch (numCurrentView)
            {
                case 0:
                    // The minimal value and the first range share one source, as do the maximal
                    // value and the second range.
                    rangeSliderView.SetBinding(RangedSliderView.MinimalValueProperty, "MinimalAutorunValue");
                    rangeSliderView.SetBinding(RangedSliderView.FirstRangeProperty, "MinimalAutorunValue");
                    rangeSliderView.SetBinding(RangedSliderView.MaximalValueProperty, "MaximalAutorunValue");
                    rangeSliderView.SetBinding(RangedSliderView.SecondRangeProperty, "MaximalAutorunValue");
                    // Only the slider position is bound TwoWay. The displayed value reads the same
                    // property through a format string with the default mode.
                    rangeSliderView.SetBinding(RangedSliderView.SliderPositionProperty, "AutorunValue", BindingMode.TwoWay);
                    rangeSliderView.SetBinding(RangedSliderView.VisualValueProperty, "AutorunValue", stringFormat: General.DefaultStringFormat);
                    break;
                case 1:
                    rangeSliderView.SetBinding(RangedSliderView.MinimalValueProperty, "MinimalAutostopValue");
                    rangeSliderView.SetBinding(RangedSliderView.FirstRangeProperty, "MinimalAutostopValue");
                    rangeSliderView.SetBinding(RangedSliderView.MaximalValueProperty, "MaximalAutostopValue");
                    rangeSliderView.SetBinding(RangedSliderView.SecondRangeProperty, "MaximalAutostopValue");
                    rangeSliderView.SetBinding(RangedSliderView.SliderPositionProperty, "AutostopValue", BindingMode.TwoWay);
                    rangeSliderView.SetBinding(RangedSliderView.VisualValueProperty, "AutostopValue", stringFormat: General.DefaultStringFormat);
                    break;
            }

            _settingslayout.Children.Add(rangeSliderView);
        }
    }
}
