// Stand-in for the Forms Android platform (Forms.Init and the activity's UI thread): one UI loop, timers, device info, system resources.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace MagnuM.Host
{
    /// <summary>
    /// The phone's one UI thread: runs posted actions in due-time order. It is also the thread's
    /// SynchronizationContext, so awaits in the app come back to it.
    /// </summary>
    public sealed class UiLoop : SynchronizationContext
    {
        private readonly object _sync = new object();
        private readonly List<(long Due, long Seq, Action Action, bool Quiet)> _items = new List<(long, long, Action, bool)>();
        private readonly Stopwatch _clock = Stopwatch.StartNew();
        private readonly Thread _thread;
        private long _seq;
        private long _lastWork;
        private bool _stopped;

        public UiLoop()
        {
            _thread = new Thread(Run) { IsBackground = true, Name = "ui" };
            _thread.Start();
        }

        public bool IsOnLoop => Thread.CurrentThread == _thread;

        /// <summary>
        /// Quiet actions (timers, the host's own checks) do not count as work for IsIdle.
        /// </summary>
        public bool Post(Action action, double delayMs = 0, bool quiet = false)
        {
            lock (_sync)
            {
                if (_stopped)
                {
                    return false;
                }
                _items.Add((_clock.ElapsedMilliseconds + (long)delayMs, _seq++, action, quiet));
                Monitor.Pulse(_sync);
                return true;
            }
        }

        public override void Post(SendOrPostCallback d, object state) => Post(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => Invoke(() => { d(state); return 0; });

        public override SynchronizationContext CreateCopy() => this;

        public T Invoke<T>(Func<T> f)
        {
            if (IsOnLoop)
            {
                return f();
            }
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            if (!Post(() => { try { done.SetResult(f()); } catch (Exception e) { done.SetException(e); } }))
            {
                throw new ObjectDisposedException("the phone is off");
            }
            return done.Task.GetAwaiter().GetResult();
        }

        /// <summary>
        /// True when nothing is due and no work ran for quietMs.
        /// </summary>
        public bool IsIdle(int quietMs)
        {
            lock (_sync)
            {
                long now = _clock.ElapsedMilliseconds;
                return now - _lastWork >= quietMs && !_items.Any(i => !i.Quiet && i.Due <= now);
            }
        }

        public void Stop()
        {
            lock (_sync)
            {
                _stopped = true;
                _items.Clear();
                Monitor.Pulse(_sync);
            }
            if (!IsOnLoop)
            {
                _thread.Join();
            }
        }

        private void Run()
        {
            SetSynchronizationContext(this);
            while (true)
            {
                (long Due, long Seq, Action Action, bool Quiet) next;
                lock (_sync)
                {
                    while (true)
                    {
                        if (_stopped)
                        {
                            return;
                        }
                        long now = _clock.ElapsedMilliseconds;
                        next = _items.Count == 0 ? default : _items.MinBy(i => (i.Due, i.Seq));
                        if (next.Action != null && next.Due <= now)
                        {
                            _items.Remove(next);
                            break;
                        }
                        Monitor.Wait(_sync, next.Action == null ? Timeout.Infinite : (int)(next.Due - now));
                    }
                }
                try
                {
                    next.Action();
                }
                catch (Exception e)
                {
                    // Logs an exception from a posted action and keeps the loop running, unlike
                    // the Android UI thread, where an unhandled exception ends the app.
                    Console.Error.WriteLine("ui error: " + e);
                }
                if (!next.Quiet)
                {
                    lock (_sync)
                    {
                        _lastWork = _clock.ElapsedMilliseconds;
                    }
                }
            }
        }
    }

    /// <summary>
    /// What Forms.Init sets up on Android, with the UI thread being the current phone's loop.
    /// </summary>
    public sealed class Platform : IPlatformServices
    {
        public const int Width = 360;
        public const int Height = 640;

        private static bool _ready;

        public static UiLoop Loop { get; set; }

        public static void Init()
        {
            // The app keeps its database in MyDocuments, which a phone always has.
            Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.Create);
            if (_ready)
            {
                return;
            }
            _ready = true;
            Device.PlatformServices = new Platform();
            Device.Info = new PhoneInfo();
            // The idiom is always phone, unlike Forms.Init on Android, which chooses phone or
            // tablet from the screen size.
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResources());
        }

        public bool IsInvokeRequired => !Loop.IsOnLoop;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always light, unlike Android, which reports the system's dark or light setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => Loop.Post(action);

        public Ticker CreateTicker() => new LoopTicker(Loop);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: case NamedSize.Caption: return 12;
                case NamedSize.Medium: return 16;
                case NamedSize.Large: return 20;
                case NamedSize.Subtitle: return 18;
                case NamedSize.Title: return 22;
                case NamedSize.Header: return 24;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);

        /// <summary>
        /// Throws, unlike the Android platform, which returns the app's isolated storage.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        /// <summary>
        /// Only prints the URI, unlike Android, which opens it in another app.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine("open uri: " + uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            UiLoop loop = Loop;
            void Tick()
            {
                if (callback())
                {
                    loop.Post(Tick, interval.TotalMilliseconds, true);
                }
            }
            loop.Post(Tick, interval.TotalMilliseconds, true);
        }

        public void QuitApplication() => Console.WriteLine("quit application");

        /// <summary>
        /// Rough sizes in place of a renderer's measure: 8 units per character, wrapped to the width.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            // Estimates the size from text length instead of measuring a native view, as Android
            // renderers do.
            string text = (view as Label)?.Text ?? (view as Button)?.Text;
            double width = text == null ? 40 : 8 * text.Length + (view is Button ? 32 : 0);
            double height = view is Button || view is InputView || view is Picker ? 48 : text == null ? 40 : 20;
            if (width > widthConstraint && widthConstraint > 0)
            {
                height *= Math.Ceiling(width / widthConstraint);
                width = widthConstraint;
            }
            return new SizeRequest(new Size(width, height));
        }

        private sealed class LoopTicker : Ticker
        {
            private readonly UiLoop _loop;
            private int _run;

            public LoopTicker(UiLoop loop)
            {
                _loop = loop;
            }

            protected override void EnableTimer()
            {
                int run = ++_run;
                void Tick()
                {
                    if (run == _run)
                    {
                        SendSignals();
                        _loop.Post(Tick, 16);
                    }
                }
                _loop.Post(Tick, 16);
            }

            protected override void DisableTimer() => _run++;
        }

        private sealed class PhoneInfo : DeviceInfo
        {
            /// <summary>
            /// Fixed at 360 by 640 with scale 3, unlike Android, which reads the real display.
            /// </summary>
            public override Size PixelScreenSize => new Size(Width * 3, Height * 3);

            public override Size ScaledScreenSize => new Size(Width, Height);

            public override double ScalingFactor => 3;
        }

        private sealed class SystemResources : ISystemResourcesProvider
        {
            /// <summary>
            /// Returns an empty dictionary, unlike Android, which supplies the default styles
            /// behind Device.Styles.
            /// </summary>
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }
    }
}
