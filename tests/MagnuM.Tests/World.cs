// What the tests run against: the stand-in servers with the example cars, and a new phone with an empty HOME.
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Acr.UserDialogs;
using MagnuM.Host;
using MagnuM.Servers;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MagnuM.Tests
{
    public sealed class World : IDisposable
    {
        public static readonly string Root = FindRoot();

        public readonly CarsFile Cars = CarsFile.Load(Path.Combine(Root, "stubs/Servers/cars.json"));
        public Phone Phone { get; private set; }
        private readonly CarServer _carServer;
        private readonly TrackingServer _trackingServer;

        static World()
        {
            // The app reaches the tracking service through the proxy setting and trusts its certificate, as the README's start does.
            Environment.SetEnvironmentVariable("https_proxy", "http://127.0.0.1:8090");
            // OpenSSL reads SSL_CERT_FILE from the process's own environment, which SetEnvironmentVariable leaves alone.
            setenv("SSL_CERT_FILE", Path.Combine(Root, "stubs/Servers/tracking.crt"), 1);
        }

        [DllImport("libc")]
        private static extern int setenv(string name, string value, int overwrite);

        /// <summary>
        /// Starts the servers (unless told not to) and a phone; a home of an earlier world is kept
        /// when given, so a second start finds the stored data.
        /// </summary>
        public World(bool servers = true, string home = null)
        {
            Home = home ?? Directory.CreateTempSubdirectory("magnum").FullName;
            Environment.SetEnvironmentVariable("HOME", Home);
            if (servers)
            {
                _carServer = CarServer.Start(Cars);
                _trackingServer = TrackingServer.Start(Cars, 8090);
            }
            Phone = Phone.Start();
        }

        public string Home { get; }

        /// <summary>
        /// Switches the phone off and on again on the same storage; the servers go on.
        /// </summary>
        public void Restart()
        {
            Phone.Dispose();
            Phone = Phone.Start();
        }

        public Car Old => Cars.Cars.First(c => c.Model.StartsWith("MH"));

        public Car New => Cars.Cars.First(c => !c.Model.StartsWith("MH"));

        public void Do(params string[] commands)
        {
            foreach (string command in commands)
            {
                Phone.Do(command);
            }
        }

        /// <summary>
        /// Waits until the screen shows the text; fails with the screen otherwise.
        /// </summary>
        public string See(string text, int timeoutMs = 25000)
        {
            if (!Phone.WaitUntil(() => Phone.Screen().Contains(text), timeoutMs))
            {
                Assert.Fail($"\"{text}\" not on the screen:\n{Phone.Screen()}");
            }
            return Phone.Screen();
        }

        /// <summary>
        /// Answers the oldest open dialog with the button.
        /// </summary>
        public void Answer(string button)
        {
            Assert.True(Phone.WaitUntil(() => UserDialogs.Open.Count > 0), Phone.Screen());
            Phone.OnUi(() => UserDialogs.Open[0].Answer(button));
        }

        /// <summary>
        /// A new user's way to the dashboard: intro, add the car with the server address, its PIN.
        /// </summary>
        public void AddCarAndLogin(Car car, string pin = null)
        {
            Begin();
            See("Add system");
            Do("tap \"Add system\"");
            See("Show additional settings");
            Do("type Name Car", $"type IMEI {car.Imei}", $"type \"Secret key\" {car.SecretKey}",
                "tap \"Show additional settings\"", "type \"Server address\" 127.0.0.1", "tap Add");
            EnterPin(pin ?? car.Pin);
        }

        /// <summary>
        /// Leaves the intro: swipes left until Begin shows, then taps it.
        /// </summary>
        public void Begin()
        {
            See("== IntroView");
            for (int i = 0; i < 20 && !Phone.Screen().Contains("Begin"); i++)
            {
                Do("swipe left");
            }
            Do("tap Begin");
        }

        /// <summary>
        /// From the dashboard, opens the right menu's Settings, turns the Remember PIN switch (the page's
        /// switch that is off) on and goes back; the right menu stays open.
        /// </summary>
        public void RememberPin()
        {
            Do("tap navbar_menu_settings", "tap Settings");
            string screen = See("switch = off");
            Do("toggle " + Regex.Match(screen, @"\[(\d+)\] switch = off").Groups[1].Value, "tap back");
        }

        /// <summary>
        /// Opens the right menu's item from the dashboard (the menu stays open after coming back),
        /// or, with menu false, taps the item on the page shown; returns the new page's view model
        /// as the app built it.
        /// </summary>
        public T Open<T>(string item, bool menu = true)
        {
            if (menu)
            {
                See("== RootView");
                if (!Phone.Screen().Contains("button: Settings"))
                {
                    Do("tap \"(navbar_menu_settings)\"");
                }
            }
            See($": {item}");
            Do($"tap \"{item}\"");
            Assert.True(Phone.WaitUntil(() => Application.Current.MainPage.Navigation.NavigationStack.Last().BindingContext is T), Phone.Screen());
            return Phone.OnUi(() => (T)Application.Current.MainPage.Navigation.NavigationStack.Last().BindingContext);
        }

        /// <summary>
        /// The car server's value of the setting, or null when it holds none.
        /// </summary>
        public static string Setting(Car car, string name)
        {
            lock (car)
            {
                return car.Settings.TryGetValue(name, out string held) ? held : null;
            }
        }

        /// <summary>
        /// Waits until the car server holds what the app sent.
        /// </summary>
        public void Holds(Func<string> held, string value)
        {
            Assert.True(Phone.WaitUntil(() => held() == value, 5000), $"{held()}, expected {value}");
        }

        /// <summary>
        /// Types the PIN's digits on the PIN page.
        /// </summary>
        public void EnterPin(string pin)
        {
            See("== PinCodeView");
            foreach (char digit in pin)
            {
                Do($"tap \"{digit}\"");
            }
        }

        public void Dispose()
        {
            Phone.Dispose();
            _carServer?.Dispose();
            _trackingServer?.Dispose();
        }

        private static string FindRoot([CallerFilePath] string file = null)
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "../.."));
        }
    }
}
