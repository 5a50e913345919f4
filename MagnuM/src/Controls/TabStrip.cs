/*
 * Builds a tab control. Every change to Tabs rebuilds a grid with one column per tab: each column
 * holds the tab's button and an indicator bar in the top row, and all tab views are stacked in the
 * second row. ActivePageIndex, set by a button tap or by a binding, drives Select. Select marks
 * the matching button as selected, shows its indicator and view, and hides the others. Select
 * indexes the button list, the indicator list and Tabs by the same position, and Build keeps these
 * in step.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace MagnuM.Controls
{
    /// <summary>
    /// Row of tab buttons over the view of the tab at ActivePageIndex; tapping a button selects its
    /// tab.
    /// </summary>
    [ContentProperty(nameof(Tabs))]
    public class TabStrip : ContentView
    {
        /// <summary>
        /// A change of index runs Select again. An index outside 0 to Tabs.Count-1 does not throw;
        /// it leaves every button unselected and every view hidden.
        /// </summary>
        public static readonly BindableProperty ActivePageIndexProperty = BindableProperty.Create(
            nameof(ActivePageIndex),
            typeof(int),
            typeof(TabStrip),
            0,
            BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((TabStrip)bindable).Select());

        /// <summary>
        /// TabBackColor, TabIndicatorColor and TabHeight are read only inside Build, so changing
        /// them after the tabs exist has no effect until Tabs changes again.
        /// </summary>
        public static readonly BindableProperty TabBackColorProperty = BindableProperty.Create(
            nameof(TabBackColor),
            typeof(Color),
            typeof(TabStrip),
            Color.Default);

        public static readonly BindableProperty TabIndicatorColorProperty = BindableProperty.Create(
            nameof(TabIndicatorColor),
            typeof(Color),
            typeof(TabStrip),
            Color.Default);

        public static readonly BindableProperty TabHeightProperty = BindableProperty.Create(
            nameof(TabHeight),
            typeof(double),
            typeof(TabStrip),
            44d);

        private readonly List<TabBarButton> _buttons = new List<TabBarButton>();
        private readonly List<TabBarIndicator> _indicators = new List<TabBarIndicator>();

        public ObservableCollection<TabItem> Tabs { get; } = new ObservableCollection<TabItem>();

        public int ActivePageIndex
        {
            get => (int)GetValue(ActivePageIndexProperty);

            set => SetValue(ActivePageIndexProperty, value);
        }

        public Color TabBackColor
        {
            get => (Color)GetValue(TabBackColorProperty);

            set => SetValue(TabBackColorProperty, value);
        }

        public Color TabIndicatorColor
        {
            get => (Color)GetValue(TabIndicatorColorProperty);

            set => SetValue(TabIndicatorColorProperty, value);
        }

        public double TabHeight
        {
            get => (double)GetValue(TabHeightProperty);

            set => SetValue(TabHeightProperty, value);
        }

        public TabStrip()
        {
            // Every add, remove or replace in Tabs rebuilds the whole grid. Because Tabs is the
            // content property, XAML adds tabs one by one, which means one build per tab.
            Tabs.CollectionChanged += (sender, e) => Build();
        }

        /// <summary>
        /// Each tab takes a column: its button with the indicator at the bottom in row 0, its view in
        /// row 1 across all columns.
        /// </summary>
        private void Build()
        {
            var grid = new Grid { RowSpacing = 0, ColumnSpacing = 0, BackgroundColor = TabBackColor };
            grid.RowDefinitions.Add(new RowDefinition { Height = TabHeight });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            _buttons.Clear();
            _indicators.Clear();

            for (var i = 0; i < Tabs.Count; i++)
            {
                // This per-iteration copy gives each tap command its own tab number. Capturing i
                // would give every button the value Tabs.Count.
                var index = i;
                var button = new TabBarButton { Content = Tabs[i].ButtonView };
                button.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => ActivePageIndex = index) });
                var indicator = new TabBarIndicator { HeightRequest = 2, VerticalOptions = LayoutOptions.End, BackgroundColor = TabIndicatorColor };
                _buttons.Add(button);
                _indicators.Add(indicator);
                grid.Children.Add(button, i, 0);
                // The indicator shares the button's cell. With End alignment and a height of 2 it
                // forms a bar along the cell's bottom edge, and because it is added after the
                // button it is drawn on top of it.
                grid.Children.Add(indicator, i, 0);
                // Each view spans columns 0 to Tabs.Count in row 1, so all views occupy the same
                // area and only IsVisible decides which one shows.
                grid.Children.Add(Tabs[i].View, 0, Tabs.Count, 1, 2);
            }

            Content = grid;
            // Applies the current ActivePageIndex to the new buttons, since the index may have
            // been set before the tabs existed.
            Select();
        }

        private void Select()
        {
            for (var i = 0; i < _buttons.Count; i++)
            {
                // Example: with three tabs and ActivePageIndex 1, only the second button is
                // selected, and only the second indicator and view are visible.
                _buttons[i].IsSelected = i == ActivePageIndex;
                _indicators[i].IsVisible = i == ActivePageIndex;
                Tabs[i].View.IsVisible = i == ActivePageIndex;
            }
        }
    }
}
