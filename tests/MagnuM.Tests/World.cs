// What the tests run against: the stand-in servers with the example cars, and a new phone with an empty HOME.
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Acr.UserDialogs;
using MagnuM.Host;
using MagnuM.Servers;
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
            // The app reaches the tracking service through the proxy setting, as the README's start does.
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:8090");
        }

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
            See("== IntroView");
            for (int i = 0; i < 20 && !Phone.Screen().Contains("Begin"); i++)
            {
                Do("swipe left");
            }
            Do("tap Begin");
            See("Add system");
            Do("tap \"Add system\"");
            See("Show additional settings");
            Do("type Name Car", $"type IMEI {car.Imei}", $"type \"Secret key\" {car.SecretKey}",
                "tap \"Show additional settings\"", "type \"Server address\" 127.0.0.1", "tap Add");
            EnterPin(pin ?? car.Pin);
        }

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
