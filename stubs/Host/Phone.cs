// Stand-in for the phone running the app: starts it as MainActivity does and takes typed touches.
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace MagnuM.Host
{
    public sealed partial class Phone : IDisposable
    {
        private readonly UiLoop _loop = new UiLoop();
        private int _toastBase;
        private string _lastScreen;

        private Phone()
        {
        }

        /// <summary>
        /// Raised on the UI loop when the screen text changes by itself (checked every 500 ms).
        /// </summary>
        public event Action<string> Changed;

        /// <summary>
        /// What MainActivity.OnCreate does: the platform, the screen size, new App, then its start.
        /// </summary>
        public static Phone Start()
        {
            Platform.Init();
            var phone = new Phone();
            Platform.Loop = phone._loop;
            try
            {
                phone.OnUi(() =>
                {
                    Ticker.SetDefault(null);
                    ResetStandIns();
                    phone._toastBase = ToastCount();
                    CreateApp().SendStart();
                });
            }
            catch
            {
                phone._loop.Stop();
                throw;
            }
            phone.Every(100, phone.SyncPages);
            phone.Every(500, () =>
            {
                string screen = phone.Render();
                if (screen != phone._lastScreen)
                {
                    phone._lastScreen = screen;
                    phone.Changed?.Invoke(screen);
                }
            });
            phone.WaitIdle();
            return phone;
        }

        public string Screen() => OnUi(() => _lastScreen = Render());

        public T OnUi<T>(Func<T> f) => _loop.Invoke(f);

        public void OnUi(Action a) => _loop.Invoke(() => { a(); return 0; });

        public bool WaitUntil(Func<bool> condition, int timeoutMs = 20000)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!OnUi(condition))
            {
                if (clock.ElapsedMilliseconds > timeoutMs)
                {
                    return false;
                }
                Thread.Sleep(50);
            }
            return true;
        }

        /// <summary>
        /// Runs one typed command on the UI loop and returns once the loop is idle.
        /// </summary>
        public void Do(string command)
        {
            string verb = Split(command.Trim(), out string rest);
            string arg = Split(rest, out rest);
            OnUi(() => _toastBase = ToastCount());
            switch (verb)
            {
                case "tap":
                    OnUi(() => Find(arg, i => i.Tap != null).Tap());
                    break;
                case "type":
                    OnUi(() => Type((InputView)Find(arg, i => i.Target is InputView).Target, rest.Trim('"')));
                    break;
                case "toggle":
                    OnUi(() => { var s = (Switch)Find(arg, i => i.Target is Switch).Target; s.IsToggled = !s.IsToggled; });
                    break;
                case "slide":
                    OnUi(() => ((Slider)Find(arg, i => i.Target is Slider).Target).Value = double.Parse(rest, CultureInfo.InvariantCulture));
                    break;
                case "pick":
                    OnUi(() => Pick(Find(arg, i => i.Target is Picker || i.Target is DatePicker || i.Target is TimePicker).Target, rest.Trim('"')));
                    break;
                case "swipe":
                    OnUi(() => Swipe(arg == "left" ? 1 : arg == "right" ? -1 : throw new ArgumentException("swipe left|right")));
                    break;
                case "back":
                    OnUi(Back);
                    break;
                case "sleep":
                    OnUi(() => Application.Current.SendSleep());
                    break;
                case "resume":
                    OnUi(() => Application.Current.SendResume());
                    break;
                case "network":
                    OnUi(() => Network(arg == "on" ? true : arg == "off" ? false : throw new ArgumentException("network on|off")));
                    break;
                case "wait":
                    Thread.Sleep(TimeSpan.FromSeconds(double.Parse(arg, CultureInfo.InvariantCulture)));
                    break;
                default:
                    throw new ArgumentException("commands: tap, type, toggle, slide, pick, swipe, back, sleep, resume, network, wait, quit");
            }
            WaitIdle();
        }

        /// <summary>
        /// What MainActivity.OnDestroy does, then the phone is off.
        /// </summary>
        public void Dispose()
        {
            Changed = null;
            try
            {
                OnUi(StopApp);
                WaitIdle(3000);
            }
            finally
            {
                _loop.Stop();
            }
        }

        private void WaitIdle(int maxMs = 10000)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            do
            {
                Thread.Sleep(20);
            }
            while (!_loop.IsIdle(300) && clock.ElapsedMilliseconds < maxMs);
        }

        private void Every(int ms, Action action)
        {
            void Tick()
            {
                action();
                _loop.Post(Tick, ms, true);
            }
            _loop.Post(Tick, ms, true);
        }

        /// <summary>
        /// The first word (or "quoted words") of text, the remainder in rest.
        /// </summary>
        private static string Split(string text, out string rest)
        {
            text = text.TrimStart();
            int end = text.StartsWith('"') ? text.IndexOf('"', 1) + 1 : text.IndexOf(' ');
            if (end <= 0)
            {
                end = text.Length;
            }
            rest = text.Substring(end).Trim();
            return text.Substring(0, end);
        }

        /// <summary>
        /// Sets the whole text at once and always sends Completed. A real keyboard changes Text per
        /// keystroke and raises Completed only on its return key.
        /// </summary>
        private static void Type(InputView input, string text)
        {
            SetFocused(input, true);
            input.Text = text;
            (input as Entry)?.SendCompleted();
            (input as Editor)?.SendCompleted();
            SetFocused(input, false);
        }

        private static void SetFocused(VisualElement view, bool focused)
        {
            ((IVisualElementController)view).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, focused);
        }

        private static void Pick(object picker, string value)
        {
            switch (picker)
            {
                case Picker p:
                    int index = p.Items.Select(i => i.ToLowerInvariant()).ToList().IndexOf(value.ToLowerInvariant());
                    p.SelectedIndex = index >= 0 ? index : int.Parse(value);
                    break;
                case DatePicker d:
                    d.Date = DateTime.Parse(value, CultureInfo.InvariantCulture);
                    break;
                case TimePicker t:
                    t.Time = TimeSpan.Parse(value, CultureInfo.InvariantCulture);
                    break;
            }
        }
    }
}
