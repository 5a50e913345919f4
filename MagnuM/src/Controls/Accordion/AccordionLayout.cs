/*
 * Builds a vertically scrolling accordion inside a Grid: for each item of ItemsSource it stacks a
 * header cell followed by a wrapped detail view, so the inner StackLayout holds two children per
 * entry. Each detail view reports its measured height through NeedUpdate. That height is stored in
 * the detail content's Resources under "hr", and the detail is first collapsed to zero. Tapping a
 * header either raises CellTouched or toggles the entry, animating the detail's HeightRequest
 * between zero and the stored height while a round marker in the header stretches or shrinks to
 * match. Replacing ItemsSource clears and rebuilds every row.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using Xamarin.Forms;
using MagnuM.Accordion;
using MagnuM.Views;

namespace MagnuM.Controls.Accordion
{
    public class AccordionLayout : Grid
    {
        /// <summary>
        /// Setting a new collection rebuilds all rows through SetItems. Items added to or removed
        /// from the same collection are not picked up, since no change notification is subscribed.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create("ItemsSource", typeof(IEnumerable), typeof(AccordionLayout),
                defaultBindingMode: BindingMode.TwoWay, propertyChanged: ItemsSourceChanged);

        /// <summary>
        /// Selector that supplies one detail view per item; every created view must be an
        /// AccordionView or SetItems throws.
        /// </summary>
        public static readonly BindableProperty ItemDetailTemplateProperty =
            BindableProperty.Create("ItemDetailTemplate", typeof(DataTemplateSelector), typeof(AccordionLayout));

        /// <summary>
        /// Entry i owns stack children 2i (header) and 2i+1 (wrapped detail), and SetItems clears
        /// both lists together to keep this pairing.
        /// </summary>
        private readonly List<AccordionEntry> _entries = new List<AccordionEntry>();

        private ScrollView _scrollView;
        private StackLayout _cellStackLayout;

        /// <summary>
        /// Set by the first internal tap. Nothing in this class clears it, not even SetItems, so
        /// forced layout in OnSizeAllocated stops for good after that.
        /// </summary>
        private bool _isCellTouched;

        public AccordionLayout()
        {
            // Milliseconds used by both the height animations and the marker LayoutTo calls.
            AnimationDuration = 300;
            Padding = new Thickness(0, 0, 0, 0);
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            RowSpacing = 0;
            ColumnSpacing = 0;
            CreateStacklayout();
            // The ScrollView fills the single Auto row so the stacked rows scroll vertically.
            _scrollView = new ScrollView
            {
                Content = _cellStackLayout,
                Orientation = ScrollOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            Children.Add(_scrollView, 0, 0);
        }

        public uint AnimationDuration { get; set; }

        /// <summary>
        /// Checked inside Add for each row when that row is created. If it has subscribers, taps on
        /// that row call them with the row index instead of toggling it, and subscribing later
        /// leaves existing rows on the internal toggle.
        /// </summary>
        public event Action<int> CellTouched;

        public int Count
        {
            get { return _entries.Count; }
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplateSelector ItemDetailTemplate
        {
            get { return (DataTemplateSelector)GetValue(ItemDetailTemplateProperty); }
            set { SetValue(ItemDetailTemplateProperty, value); }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            var hasAllElementsBeenDrawn = false;

            if(_entries.Count > 0 && _cellStackLayout.Children != null)
            {
                // Counts pairs: with 3 entries the stack must hold 6 children for this to be true.
                hasAllElementsBeenDrawn = (_entries.Count == (_cellStackLayout.Children.Count / 2));

                // Layout is forced only until the first tap sets _isCellTouched, after which the
                // open and close animations drive the heights.
                if ( width > 0 && height > 0 && _cellStackLayout != null && hasAllElementsBeenDrawn && !_isCellTouched)
                {
                    _cellStackLayout.ForceLayout();
                }
            }
        }

        static void ItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (AccordionLayout)bindable;
            control.SetItems();
        }

        /// <summary>
        /// Earlier entries are cleared, so a new items collection replaces the shown rows.
        /// ItemDetailTemplate must be set before ItemsSource, because each item's detail view is
        /// created from it here.
        /// </summary>
        void SetItems()
        {
            _entries.Clear();
            _cellStackLayout.Children.Clear();

            if (ItemsSource == null)
            {
                return;
            }

            foreach (var item in ItemsSource)
            {
                var cell = new AccordionCell();
                var detail = ItemDetailTemplate.SelectTemplate(item, null).CreateContent() as AccordionView;
                if (detail == null)
                {
                    throw new InvalidOperationException("ItemDetailTemplate must return views based on AccordionView");
                }

                cell.BindingContext = item;
                detail.BindingContext = item;

                Add(cell, detail);
            }
        }

        void CreateStacklayout()
        {
            _cellStackLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0
            };
        }

        void Add(AccordionCell cell, AccordionView cellDetailView)
        {
            var entry = new AccordionEntry
            {
                ViewCell = cell
            };

            // Runs each time the detail reports a change. The first report with a real height
            // while nothing positive is stored (hr is -1 or 0) records the height and collapses
            // the detail to zero. Later reports only matter for an open entry, whose stored height
            // is refreshed and reopened to it.
            cellDetailView.NeedUpdate += (sender) =>
            {
                var hr = GetHiddenViewHeight(entry);
                double element_height = sender.Content.Height;

                // When the requested height exceeds the rendered one, for example a request of 150
                // against a layout of 120, 150 is stored so the row opens fully.
                if (sender.HeightRequest > sender.Height)
                {
                    element_height = sender.HeightRequest;
                }
                

                if (sender.Height > 0 && !(hr > 0))
                {
                    SetHiddenViewHeight(entry, element_height);
                    // Collapses at once through HeightRequest, then CloseAccordion also shrinks
                    // the marker to a plain circle.
                    sender.HeightRequest = 0;
                    CloseAccordion(entry, 0);
                }
                else
                {
                    if (entry.IsOpen == true)
                    {
                        SetHiddenViewHeight(entry, element_height);
                        OpenAccordion(entry);
                    }
                }

            };

            // GetContent unwraps the detail by the same platform split, so the wrapper types here
            // and there must match.
            if (Device.RuntimePlatform == "Android")
            {
                entry.ViewDetail = new ScrollView
                {
                    Content = cellDetailView,                    
                };
            }
            else
            {
                entry.ViewDetail = new ContentView
                {
                    Content = cellDetailView,                    
                };
            }


            _entries.Add(entry);
            _cellStackLayout.Children.Add(entry.ViewCell);
            _cellStackLayout.Children.Add(entry.ViewDetail);

            // Each handler captures its own index, which stays valid while entries are appended
            // and only cleared all together.
            var currentIndex = _entries.Count - 1;
            var tgr = new TapGestureRecognizer();
            if (CellTouched == null)
            {
                tgr.Tapped += (sender, e) => OnCellTouchUpInside(currentIndex);
            }
            else
            {
                tgr.Tapped += (sender, e) => CellTouched(currentIndex);
            }

            cell.GestureRecognizers.Add(tgr);          
        }

        void OnCellTouchUpInside(int cellIndex)
        {
            _isCellTouched = true;

            var view = _entries[cellIndex];
            var isOpen = view.IsOpen;


            // isOpen is read once, so exactly one of the two branches runs; the flag flips right
            // after the animation starts, not when it ends.
            if (isOpen)
            {
                this.CloseAccordion(view);
                view.IsOpen = false;
            }
            if (!isOpen)
            {
                this.OpenAccordion(view);
                view.IsOpen = true;
            }
        }

        /// <summary>
        /// Gets the content of the ViewDetail, depends on OS
        /// </summary>
        Xamarin.Forms.View GetContent(AccordionEntry view)
        {
            // Only iOS and Android are handled; any other platform throws here, which also affects
            // every height read or write.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    return (view.ViewDetail as ContentView).Content;

                case Device.Android:
                    return (view.ViewDetail as ScrollView).Content;

                default:
                    throw new InvalidOperationException("unsupported OS " + Device.RuntimePlatform);
            }
        }

        void SetHiddenViewHeight(AccordionEntry view, double height)
        {
            var item = GetContent(view);
            if (item.Resources == null)
            {
                item.Resources = new ResourceDictionary();
            }

            // The measured open height is kept under the key "hr" on the detail content itself, so
            // it travels with that view.
            item.Resources["hr"] = height;
        }

        double GetHiddenViewHeight(AccordionEntry view)
        {
            // -1 means no height has been recorded yet; callers only treat values above zero as
            // stored.
            var height = -1.0;
            var item = GetContent(view);

            if (item.Resources != null && item.Resources.ContainsKey("hr"))
            {
                height = (double)item.Resources["hr"];
            }

            return height;
        }

        void OpenAccordion(AccordionEntry entry)
        {
            // Skips entries whose header is no longer in the stack, such as after SetItems has
            // cleared it.
            var cell = _cellStackLayout.Children.FirstOrDefault(view => view == entry.ViewCell);

            if (cell == null)
            {
                return;
            }

            var elementHeight = entry.ViewDetail.Height;
            // Interpolates from the current height to the stored one: going from 0 toward 120, y =
            // 0.5 gives renderY = -60 and a HeightRequest of 60. The target is reread each tick,
            // about every 16 ms, and the finish callback sets it exactly.
            entry.ViewDetail.Animate("expand", y =>
            {
                var hiddenViewHeightRequest = GetHiddenViewHeight(entry);
                var renderY = (elementHeight - hiddenViewHeightRequest) * y;
                entry.ViewDetail.HeightRequest = elementHeight - renderY;
            }, rate: 16, length: AnimationDuration, easing: Easing.SpringOut, finished: (v, b) =>
            {
                entry.ViewDetail.HeightRequest = GetHiddenViewHeight(entry);
            });

            ExpandRoundMarker(entry);
        }

        void CloseAccordion(AccordionEntry entry, double closeTo = 0)
        {
            // Same interpolation as OpenAccordion but toward closeTo, and the marker is shrunk
            // before the height animation starts.
            var elementHeight = entry.ViewDetail.Height;

            ColapseRoundMarker(entry, closeTo);
            entry.ViewDetail.Animate("colapse", y =>
            {
                var hiddenViewHeightRequest = closeTo;
                var renderY = ((elementHeight - hiddenViewHeightRequest)) * y;
                entry.ViewDetail.HeightRequest = elementHeight - renderY;
            }, rate: 16, length: AnimationDuration, easing: Easing.SpringIn, finished: (v, b) =>
                {
                    entry.ViewDetail.HeightRequest = closeTo;
                });
        }

        void ExpandRoundMarker(AccordionEntry entry)
        {
            var expandTo = this.GetHiddenViewHeight(entry);
            var marker = GetRoundMarkerElement(entry);
            // Keeps position and width while stretching the marker down the open detail: with
            // diameter 20 and stored height 120 it becomes 20 by 140.
            marker.LayoutTo(new Rectangle(marker.X, marker.Y, marker.CircleDiameter, expandTo + marker.CircleDiameter), length: AnimationDuration,
                             easing: Easing.SpringOut);
        }

        void ColapseRoundMarker(AccordionEntry entry, double collapseTo = 0)
        {
            var marker = GetRoundMarkerElement(entry);

            // With collapseTo 0 the marker returns to a single circle of height CircleDiameter.
            marker.LayoutTo(new Rectangle(marker.X, marker.Y, marker.CircleDiameter, marker.CircleDiameter + collapseTo),
                             length: AnimationDuration, easing: Easing.SpringIn);
        }

        /// <summary>
        /// Walks a fixed view tree: the cell's content StackLayout, its second child StackLayout,
        /// that one's first child Grid, and the grid's first child. Any other cell layout makes a
        /// cast fail or an index go out of range.
        /// </summary>
        static RoundedBoxView GetRoundMarkerElement(AccordionEntry entry)
        {
            var cell = ((ContentView)entry.ViewCell);
            var stackLayout = ((StackLayout)cell.Content);
            var insideStackLayout = ((StackLayout)stackLayout.Children[1]);
            var grid = (Grid)insideStackLayout.Children[0];
            return (RoundedBoxView)grid.Children[0];
        }
    }
}
