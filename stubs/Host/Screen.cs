// Stand-in for the phone's screen and touch: lists the shown page's elements with numbers and acts on them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace MagnuM.Host
{
    public sealed partial class Phone
    {
        private const double Below = 1e6;
        private static readonly Rectangle Full = new Rectangle(0, 0, Platform.Width, Platform.Height);
        private List<Item> _items = new List<Item>();
        private List<Element> _shown = new List<Element>();
        private List<Page> _appeared = new List<Page>();
        private int _covered;

        /// <summary>
        /// The page filling the screen (top modal, else MainPage) and the top popup over it.
        /// </summary>
        private static List<Page> Roots()
        {
            Page main = Application.Current?.MainPage;
            return new[] { main?.Navigation.ModalStack.LastOrDefault() ?? main, Popups().LastOrDefault() }.Where(p => p != null).ToList();
        }

        private static Page Leaf(Page page)
        {
            while (page is IPageContainer<Page> container && container.CurrentPage != null)
            {
                page = container.CurrentPage;
            }
            return page;
        }

        /// <summary>
        /// What the renderers do: enable and lay out the shown pages, send Appearing/Disappearing.
        /// </summary>
        private void SyncPages()
        {
            bool Synced() => Roots().All(r => r.Bounds == Full && Tree(r).All(e => !(e is VisualElement v) || v.IsPlatformEnabled))
                && Roots().Select(Leaf).SequenceEqual(_appeared);
            if (Synced())
            {
                return;
            }
            _loop.Post(() =>
            {
                List<Page> roots = Roots();
                List<Page> leaves = roots.Select(Leaf).ToList();
                foreach (Page gone in _appeared.Except(leaves).Reverse())
                {
                    gone.SendDisappearing();
                }
                foreach (Page root in roots)
                {
                    foreach (VisualElement v in Tree(root).OfType<VisualElement>())
                    {
                        v.IsPlatformEnabled = true;
                    }
                    if (root.Bounds == Full)
                    {
                        root.ForceLayout();
                    }
                    root.Layout(Full);
                }
                foreach (Page come in leaves.Except(_appeared))
                {
                    come.SendAppearing();
                }
                _appeared = leaves;
            });
        }

        private static IEnumerable<Element> Tree(Element element) => element.LogicalChildren.SelectMany(Tree).Prepend(element);

        private string Render()
        {
            _items = new List<Item>();
            _shown = new List<Element>();
            _covered = int.MaxValue;
            foreach (Page page in Roots().Select(Leaf).Reverse())
            {
                _covered = _items.Count == 0 ? int.MaxValue : _items.Count;
                Add(-1, "==", "== " + page.GetType().Name + (string.IsNullOrEmpty(page.Title) ? "" : ": " + page.Title) + " ==");
                foreach (ToolbarItem tool in page.ToolbarItems)
                {
                    Add(0, "toolbar", tool.Text, tool, ((IMenuItemController)tool).Activate);
                }
                Walk(page, 0, null, Point.Zero, Full);
            }
            AddDialogs();
            // Short sibling elements of one kind (tabs, calendar days, dialog buttons) share a line.
            var lines = new List<string>();
            Item previous = null;
            int n = 0;
            foreach (Item item in _items)
            {
                if (item.Depth < 0)
                {
                    lines.Add(item.Name);
                }
                else if (previous?.Group != null && item.Group == previous.Group && item.Kind == previous.Kind && item.Kind != "row" && item.Depth == previous.Depth
                    && item.Value == null && item.Name.Length <= 12 && previous.Name.Length <= 12 && lines[^1].Length < 90)
                {
                    lines[^1] += $"  [{++n}] {item.Name}" + (item.Disabled ? " (disabled)" : "");
                }
                else
                {
                    lines.Add($"[{++n}] {item}");
                }
                previous = item.Depth < 0 || item.Kind == null ? null : item;
            }
            return string.Join("\n", lines);
        }

        /// <summary>
        /// Shows the element and its children when visible: inside the area its parents leave it,
        /// in screen units from origin (inside a scroll view, the area runs on downwards).
        /// </summary>
        private void Walk(Element element, int depth, Item owner, Point origin, Rectangle area)
        {
            if (element is VisualElement v)
            {
                if (!v.IsVisible || v.Opacity <= 0 && !(v is Picker || v is DatePicker || v is TimePicker))
                {
                    return;
                }
                if (v.Width >= 0 && v.Height >= 0)
                {
                    var place = new Rectangle(origin.X + v.X + v.TranslationX, origin.Y + v.Y + v.TranslationY, v.Width, v.Height);
                    if (v.Width == 0 || v.Height == 0 || !place.IntersectsWith(area))
                    {
                        return;
                    }
                    area = Rectangle.Intersect(place, area);
                    if (v is ScrollView)
                    {
                        // A real scroll view shows only its viewport; here everything below its
                        // top is listed, so content past the fold can be reached without
                        // scrolling.
                        area.Height = Below;
                    }
                    origin = place.Location.Offset(-(v as ScrollView)?.ScrollX ?? 0, -(v as ScrollView)?.ScrollY ?? 0);
                }
            }
            _shown.Add(element);
            switch (element)
            {
                case Label label:
                    Show(label, owner, depth, label.FormattedText?.ToString() ?? label.Text, false);
                    return;
                case Image image when Tapper(image) is Action tapImage:
                    Add(depth, "tap", ImageName(image.Source), image, tapImage, !image.IsEnabled || image.InputTransparent).Where = origin;
                    return;
                case Image image:
                    Show(image, owner, depth, ImageName(image.Source), true);
                    return;
                case Button button:
                    // A button without text or image lies over a row: the row's labels name it.
                    string name = button.Text ?? ImageName(button.ImageSource) ?? string.Join(" | ", Tree(button.Parent).OfType<Label>().Select(l => l.Text).Where(t => !string.IsNullOrWhiteSpace(t)).Take(2));
                    Add(depth, "button", name, button, button.SendClicked, !button.IsEnabled).Where = origin;
                    return;
                case InputView input:
                    // Without a placeholder, the label just above names the field.
                    string field = (input as Entry)?.Placeholder ?? (input as Editor)?.Placeholder ?? _items.TakeLast(3).LastOrDefault(i => i.Kind == null)?.Name;
                    Add(depth, input is Editor ? "editor" : "entry", field, input, null, !input.IsEnabled).Value = input.Text ?? "";
                    return;
                case Switch toggle:
                    Add(depth, "switch", null, toggle, null, !toggle.IsEnabled).Value = toggle.IsToggled ? "on" : "off";
                    return;
                case Slider slider:
                    Add(depth, "slider", null, slider, null, !slider.IsEnabled).Value = $"{slider.Value:0.##} ({slider.Minimum:0.##}..{slider.Maximum:0.##})";
                    return;
                case Picker picker:
                    Add(depth, "picker", picker.Title, picker, null, !picker.IsEnabled).Value = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "";
                    return;
                case DatePicker date:
                    Add(depth, "date", null, date, null, !date.IsEnabled).Value = date.Date.ToString("yyyy-MM-dd");
                    return;
                case TimePicker time:
                    Add(depth, "time", null, time, null, !time.IsEnabled).Value = time.Time.ToString(@"hh\:mm");
                    return;
                case ActivityIndicator busy:
                    Show(busy, owner, depth, busy.IsRunning ? "(busy)" : null, false);
                    return;
                case ListView list:
                    int index = 0;
                    foreach (Cell cell in list.TemplatedItems.Cast<Cell>().ToList())
                    {
                        int row = index++;
                        Item item = Add(depth, "row", (cell as TextCell)?.Text, cell, () => list.NotifyRowTapped(row, cell));
                        Show(cell, item, depth, (cell as TextCell)?.Detail, false);
                        if (cell is ViewCell viewCell && viewCell.View != null)
                        {
                            // A real ListView shows only the rows that fit; here every templated
                            // row is listed and walked over an unbounded area, whatever the list's
                            // height or scroll position.
                            Walk(viewCell.View, depth + 1, item, Point.Zero, new Rectangle(0, 0, Platform.Width, Below));
                        }
                    }
                    return;
            }
            if (WalkStandIn(element, depth))
            {
                return;
            }
            if (element is View view && Tapper(view) is Action tap)
            {
                owner = Add(depth++, "tap", null, view, tap, !view.IsEnabled || view.InputTransparent);
                owner.Where = origin;
            }
            foreach (Element child in element.LogicalChildren)
            {
                Walk(child, depth, owner, origin, area);
            }
        }

        /// <summary>
        /// A tap on the view: its TapGestureRecognizer, else its Command property with CommandParameter.
        /// </summary>
        private static Action Tapper(View view)
        {
            // Only the first TapGestureRecognizer fires, and it fires on one tap whatever its
            // NumberOfTapsRequired; on a phone, a recognizer that needs two taps ignores a single
            // tap.
            TapGestureRecognizer gesture = view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
            if (gesture != null)
            {
                return () => gesture.SendTapped(view);
            }
            object Property(string name) => view.GetType().GetField(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)?.GetValue(null) is BindableProperty p ? view.GetValue(p) : null;
            if (Property("Command") is ICommand command)
            {
                return () =>
                {
                    object parameter = Property("CommandParameter");
                    if (command.CanExecute(parameter))
                    {
                        command.Execute(parameter);
                    }
                };
            }
            return null;
        }

        private static string ImageName(ImageSource source) => source is FileImageSource file ? "(" + file.File + ")" : source == null ? null : "(" + source.GetType().Name + ")";

        /// <summary>
        /// Text inside a tappable or a row names it; elsewhere an icon or a short text joins its neighbour's line.
        /// </summary>
        private void Show(Element element, Item owner, int depth, string text, bool image)
        {
            Item last = _items.LastOrDefault();
            if (string.IsNullOrWhiteSpace(text))
            {
                return;
            }
            if (owner != null)
            {
                (image ? owner.Images : owner.Texts).Add(text);
            }
            else if (last != null && last.Kind == null && last.Depth == depth && last.Group == element.Parent && last.Name.Length + text.Length < 60
                && (image || text.Length <= 3 || last.Texts.All(t => t.StartsWith('(') || t.Length <= 3)))
            {
                last.Texts.Add(text);
            }
            else
            {
                Add(depth, null, text, element);
            }
        }

        private Item Add(int depth, string kind, string text, object target = null, Action tap = null, bool disabled = false)
        {
            var item = new Item { Depth = depth, Kind = kind, Target = target, Group = (target as Element)?.Parent ?? target, Tap = tap, Disabled = disabled };
            if (!string.IsNullOrWhiteSpace(text))
            {
                item.Texts.Add(text);
            }
            _items.Add(item);
            return item;
        }

        /// <summary>
        /// An element by its number on the screen or by "its text" (dialog buttons first).
        /// </summary>
        private Item Find(string key, Func<Item, bool> can)
        {
            Render();
            List<Item> numbered = _items.Where(i => i.Depth >= 0).ToList();
            Item found;
            if (int.TryParse(key, out int n))
            {
                found = n >= 1 && n <= numbered.Count ? numbered[n - 1] : throw new ArgumentException($"no element {n}");
            }
            else
            {
                string text = key.Trim('"');
                IEnumerable<Item> able = numbered.Where(can).OrderBy(i => i.Kind == "dialog" ? 0 : 1);
                bool Exact(Item i) => i.Texts.Concat(i.Images).Append(i.Name).Any(t => string.Equals(t, text, StringComparison.OrdinalIgnoreCase));
                found = able.FirstOrDefault(Exact) ?? able.FirstOrDefault(i => i.Name.Contains(text, StringComparison.OrdinalIgnoreCase))
                    ?? throw new ArgumentException($"no element \"{text}\" for that");
            }
            if (!can(found))
            {
                throw new ArgumentException($"element {key} ({found}) can't do that");
            }
            if (found.Kind != "dialog" && (_items.Any(i => i.Kind == "dialog" || i.Kind == "loading") || _items.IndexOf(found) >= _covered))
            {
                throw new InvalidOperationException($"element {key} is under a popup or dialog");
            }
            if (found.Disabled)
            {
                throw new InvalidOperationException($"element {key} ({found}) is disabled");
            }
            return found;
        }

        /// <summary>
        /// A finger across the carousel, else across a view that takes raw touches (TouchesBegan/Moved/Ended).
        /// </summary>
        private void Swipe(int step)
        {
            Render();
            if (SwipeCarousel(step))
            {
                return;
            }
            Element touch = _shown.FirstOrDefault(e => e.GetType().GetMethod("TouchesEnded") != null) ?? throw new InvalidOperationException("nothing to swipe here");
            double from = Platform.Width * (step > 0 ? 0.85 : 0.15);
            // A real finger sends many TouchesMoved along the way; here one move jumps straight
            // from 85% to 15% of the width (or from 15% to 85%) at mid-height, then ends there.
            foreach (var (name, x) in new[] { ("TouchesBegan", from), ("TouchesMoved", Platform.Width - from), ("TouchesEnded", Platform.Width - from) })
            {
                MethodInfo method = touch.GetType().GetMethod(name);
                Type pointType = method.GetParameters()[0].ParameterType.GetGenericArguments()[0];
                Array points = Array.CreateInstance(pointType, 1);
                points.SetValue(Activator.CreateInstance(pointType, x, Platform.Height / 2.0), 0);
                method.Invoke(touch, new object[] { points });
            }
        }

        private void Back()
        {
            Page popup = Popups().LastOrDefault();
            Page page = popup ?? Leaf(Roots()[0]);
            if (!page.SendBackButtonPressed())
            {
                GoBack(page, popup != null);
            }
        }

        private sealed class Item
        {
            public int Depth;
            public string Kind;
            public object Target;
            public object Group;
            public Action Tap;
            public bool Disabled;
            public string Value;
            public Point Where;
            public readonly List<string> Texts = new List<string>();
            public readonly List<string> Images = new List<string>();

            public string Name => Kind == null ? string.Join(" ", Texts)
                : Texts.Count > 0 ? string.Join(" | ", Texts.Distinct().Take(4))
                : Images.Count > 0 ? string.Join(" ", Images.Distinct().Take(2))
                : Tap != null ? $"<{Target.GetType().Name} at {Where.X:0},{Where.Y:0}>" : "";

            public override string ToString() => new string(' ', 2 * Math.Min(Depth, 3)) + Kind + (Kind != null && Name != "" ? ": " : "") + Name
                + (Kind == "row" && Texts.Count > 0 && Images.Count > 0 ? " " + string.Join(" ", Images.Distinct().Take(2)) : "")
                + (Value == null ? "" : " = " + Value) + (Disabled ? " (disabled)" : "");
        }
    }
}
