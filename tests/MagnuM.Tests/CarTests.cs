using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MagnuM.Controls;
using MagnuM.Enums;
using MagnuM.Helpers;
using MagnuM.Objects;
using MagnuM.Servers;
using MagnuM.Services.Crypto;
using MagnuM.Services.Protocol;
using MagnuM.Services.SystemManager;
using MagnuM.Services.SystemSetup;
using MagnuM.ViewModels;
using MagnuM.Views;
using Xamarin.Forms;
using Xunit;

namespace MagnuM.Tests
{
    public class CarTests
    {
        /// <summary>
        /// The server's WRONGCODE shows the incorrect status for 2 s, then the PIN resets, so the next
        /// four digits are a new try.
        /// </summary>
        [Fact]
        public void WrongPinShowsTheIncorrectStatusThenResetsThePin()
        {
            using var world = new World();
            world.AddCarAndLogin(world.New, pin: "9999");
            world.See("Wrong PIN");
            world.See("Enter your PIN");
            world.EnterPin(world.New.Pin);
            world.See("== RootView");
        }

        /// <summary>
        /// With the car server down the socket error shows ServerUnavailableMessage and clears the PIN;
        /// with it up, an IMEI it doesn't know (NOCLIENT, no MODEL in 20 s) shows ErrorCarNotFound, then
        /// the editor.
        /// </summary>
        [Fact]
        public void ServerDownShowsUnavailableAndAnUnknownImeiShowsCarNotFoundThenTheEditor()
        {
            using var world = new World(servers: false);
            using var tracking = TrackingServer.Start(world.Cars, 8090);
            world.AddCarAndLogin(new Car { Imei = "123456789012345", SecretKey = "A1b2C3", Pin = "4321" });
            world.See("The server is unavailable");
            world.Answer("OK");
            Assert.True(world.Phone.WaitUntil(() => PinPage().PinCode == ""));

            using var carServer = CarServer.Start(world.Cars);
            world.EnterPin("4321");
            world.See("Car not found", 30000);
            world.Answer("OK");
            world.See("== AddOrEditSystemView");
        }

        /// <summary>
        /// With two cars stored, the PIN page's settings button opens the second in the editor: an empty
        /// name gives FillAllEntry; saved as the old model's car it logs in, which makes it the car the
        /// next start shows, so after a restart its name and PIN open the dashboard again. Deleting it
        /// goes back to the PIN page with the other car; deleting that one opens the start screen.
        /// The PIN page's car list keeps its header row's height once filled with the cars.
        /// </summary>
        [Fact]
        public void AnEditedCarIsStoredAndDeletingBothLeavesNoCar()
        {
            using var world = new World();
            world.AddCarAndLogin(world.New, pin: "");
            Assert.Equal(64, world.Phone.OnUi(() => Find<DropDownCarListControl>(Application.Current.MainPage).RowDefinitions[0].Height.Value));
            world.Do("tap Car", "tap \"Add system\"");
            world.See("Show additional settings");
            world.Do("type Name Spare", "type IMEI 123456789012345", "type \"Secret key\" A1b2C3",
                "tap \"Show additional settings\"", "type \"Server address\" 127.0.0.1", "tap Add");
            world.See("tap: Spare");

            world.Do("tap navbar_menu_settings", "type Name \"\"", "tap Save");
            world.See("Fill in all fields.");
            world.Answer("OK");
            world.Do("type Name Old", $"type IMEI {world.Old.Imei}", $"type \"Secret key\" {world.Old.SecretKey}", "tap Save");
            world.EnterPin(world.Old.Pin);
            world.See("== RootView");
            world.Restart();
            world.See("tap: Old");
            world.EnterPin(world.Old.Pin);
            world.See("== RootView");

            world.Do("tap navbar_menu_settings", "tap \"Log out\"", "tap navbar_menu_settings", "tap Delete");
            world.See("tap: Car");
            world.Do("tap navbar_menu_settings", "tap Delete");
            world.See("== RegistrationView");
            Assert.False(world.Phone.OnUi(() => App.Resolve<ICarSystemsSetupsService>().IsAnySystemAdded));
        }

        /// <summary>
        /// What the server pushes after MODEL, on the dashboard's pulled-down state bar; the signal bars
        /// follow the tables (RSSI 24 -> 3 bars, 9 satellites -> 3 bars).
        /// </summary>
        [Fact]
        public void DashboardShowsTheValuesTheServerPushes()
        {
            using var world = new World();
            world.New.State = "FD";
            world.AddCarAndLogin(world.New);
            world.See("] Disarm");
            world.Do("tap (more_options_pedal)");
            string screen = world.See("240.5 UAH");
            foreach (string value in new[] { "iS80-1", "12.4 V", "4 °C", "6 °C", "42 l", "Car" })
            {
                Assert.Contains(value, screen);
            }
            MainViewModel main = world.Phone.OnUi(() => Find<MainView>(Application.Current.MainPage).BindingContext as MainViewModel);
            Assert.Equal((byte?)3, world.Phone.OnUi(() => main.VisibleGsmSignalLevel));
            Assert.Equal((byte?)3, world.Phone.OnUi(() => main.VisibleGpsSignalLevel));

            // The running engine turns at 100 ms a frame (8 frames in 800 ms), whatever the 50 ms ticks.
            int frames = 0;
            var clock = world.Phone.OnUi(() => { Find<CarControl>(Application.Current.MainPage).NeedUpdate += () => frames++; return Stopwatch.StartNew(); });
            Thread.Sleep(1500);
            var (counted, ms) = world.Phone.OnUi(() => (frames, clock.ElapsedMilliseconds));
            Assert.True(counted <= ms / 100 + 2, $"{counted} frames in {ms} ms");
        }

        /// <summary>
        /// Unforce through the app's SystemManager and Force by the button each change the server's
        /// state and the label; with the ignition on, Force shows the toast and the server gets nothing.
        /// </summary>
        [Fact]
        public void ArmAndDisarmRoundTripAndArmingWithTheIgnitionOnSendsNothing()
        {
            using var world = new World();
            world.AddCarAndLogin(world.New);
            world.See("] Disarm");
            var manager = world.Phone.OnUi(() => App.Resolve<ISystemManager>());

            Task<AOResult> unforce = world.Phone.OnUi(() => manager.ExecuteCommand(ECarExecuteCommand.Unforce));
            Assert.True(world.Phone.WaitUntil(() => unforce.IsCompleted, 5000));
            Assert.True(unforce.Result.IsSuccess);
            Assert.Equal("", world.New.State);
            world.See("] Arm");
            world.Do("tap Arm");
            world.See("] Disarm");
            Assert.Equal("F", world.New.State);
            world.Do("tap Disarm");
            world.See("] Arm");

            world.New.State = "II";
            world.Do("tap Lock");    // its STATE echo brings the ignition
            Assert.True(world.Phone.WaitUntil(() => manager.IgnitionState, 5000));
            world.Do("tap Arm");
            world.See("toast: Turn the ignition off to arm");
            Assert.Equal("II", world.New.State);
        }

        /// <summary>
        /// The old model's lock toggles locally; the trunk opens only after the confirmation.
        /// </summary>
        [Fact]
        public void LockTogglesAndTheTrunkOpensAfterTheConfirmation()
        {
            using var world = new World();
            world.AddCarAndLogin(world.Old);
            world.See("] Arm");
            world.Do("tap Lock");
            world.See("tap: Unlock");
            world.Do("tap Unlock");
            world.See("tap: Lock");

            world.Do("tap \"Open trunk\"");
            world.See("Open the trunk?");
            Assert.DoesNotContain("IB", world.Old.State);
            world.Answer("Open");
            Assert.True(world.Phone.WaitUntil(() => App.Resolve<ISystemManager>().IsTrunkOpen, 5000));
            Assert.Contains("IB", world.Old.State);
        }

        /// <summary>
        /// Start (confirmed) runs the engine, Stop stops it; a start can be cancelled; a start the unit
        /// refuses (hood open) shows STARTFAIL's reason.
        /// </summary>
        [Fact]
        public void EngineStartsStopsAndCancelsAndAFailedStartShowsItsReason()
        {
            using var world = new World();
            world.AddCarAndLogin(world.New);
            world.See("] Disarm");
            world.Do("tap \"Start engine\"");
            world.Answer("Start");
            world.See("tap: Cancel start");
            world.See("tap: Stop engine");
            world.Do("tap \"Stop engine\"");
            world.See("tap: Start engine");

            world.Do("tap \"Start engine\"");
            world.Answer("Start");
            world.See("tap: Cancel start");
            world.Do("tap \"Cancel start\"");
            world.See("tap: Start engine");
            Assert.Equal("F", world.New.State);

            world.New.State = "FIH";
            world.Do("tap \"Start engine\"");
            world.Answer("Start");
            world.See("toast: Engine not started: the hood is open");
            world.See("tap: Start engine");
        }

        /// <summary>
        /// While the alarm sounds the main left button is Alarm off, whatever the model's engine feature.
        /// </summary>
        [Fact]
        public void AlarmFromTheMenuTurnsTheMainButtonIntoAlarmOff()
        {
            using var world = new World();
            world.AddCarAndLogin(world.New);
            world.See("tap: Start engine");
            world.Do("tap (navbar_menu_more_options)", "tap \"Alarm on\"");
            world.See("button: Alarm off");
            Assert.Contains("P", world.New.State);
            world.Do("tap (navbar_menu_more_options)");
            world.See("tap: Alarm off");
            world.Do("tap \"Alarm off\"");
            world.See("tap: Start engine");
            Assert.DoesNotContain("P", world.New.State);
        }

        /// <summary>
        /// Each item of the old model's side menu sends the opposite state and shows the echo; its items
        /// keep their own titles though the model has no third channel.
        /// </summary>
        [Fact]
        public void SideMenuItemsSendTheOppositeStateAndShowTheEcho()
        {
            using var world = new World();
            world.AddCarAndLogin(world.Old);
            world.See("] Arm");
            world.Do("tap (navbar_menu_more_options)");
            world.See("button: Anti-hijack on");
            world.Do("tap \"Turn on\"");
            world.See("button: Turn off");
            world.Do("tap \"Turn on\"");
            world.See("(menu_two_active) Turn off");
            foreach (string item in new[] { "Anti-hijack", "Service mode" })
            {
                world.Do($"tap \"{item} on\"");
                world.See($"button: {item} off");
            }
            world.Do("tap \"Block engine\"");
            world.Answer("Block");
            world.See("button: Unblock engine");
            Assert.All(new[] { "O1", "O2", "A", "S", "B" }, flag => Assert.Contains(flag, world.Old.State));

            world.Do("tap \"Anti-hijack off\"");
            world.See("button: Anti-hijack on");
            Assert.DoesNotContain("A", world.Old.State);
        }

        /// <summary>
        /// Logout disconnects and goes to the PIN page with the saved PIN cleared, so it doesn't log in again.
        /// </summary>
        [Fact]
        public void LogoutReturnsToThePinPageWithThePinCleared()
        {
            using var world = new World();
            world.AddCarAndLogin(world.New);
            world.See("== RootView");
            var car = world.Phone.OnUi(() => new WeakReference(Find<CarControl>(Application.Current.MainPage)));
            world.RememberPin();
            world.See("button: Log out");    // the right menu is still open

            world.Do("tap \"Log out\"");
            world.See("== PinCodeView");
            // The dashboard's car picture is let go, and its animation timer with it.
            Assert.True(world.Phone.WaitUntil(() => { GC.Collect(); GC.WaitForPendingFinalizers(); return !car.IsAlive; }, 5000));
            Assert.Null(world.Phone.OnUi(() => App.Resolve<ICarSystemsSetupsService>().PinCode));
            Assert.False(world.Phone.OnUi(() => App.Resolve<ISystemManager>().ServerConnectionWasEstablished));
            Assert.Equal("", world.Phone.OnUi(() => PinPage().PinCode));
        }

        /// <summary>
        /// SystemProtocol as the bridge builds it, against a scripted server: RDY comes with the literal
        /// key; ID goes with the RDY part in the third slot (a longer part is cut with the key at 16);
        /// CODE and IMEI with the registration key in the second (padded with %); MODEL is read with the
        /// secret key in the first. Then STATE: I and O take the next letter, every absent letter is false.
        /// </summary>
        [Fact]
        public void HandshakeKeysFollowTheScheduleAndStateSetsTheFlags()
        {
            using var world = new World(servers: false);
            var listener = new TcpListener(IPAddress.Loopback, 8082);
            listener.Start();
            try
            {
                var crypto = world.Phone.OnUi(() => App.Resolve<ICryptoService>());
                var protocol = world.Phone.OnUi(() => new SystemProtocol());
                var flags = new Dictionary<string, object>();
                var stateEvents = typeof(ISystemProtocol).GetEvents().Where(e => e.EventHandlerType == typeof(Action<bool>) && e.Name != nameof(protocol.CarConnectionStateChanged)).ToList();
                foreach (var e in stateEvents)
                {
                    e.AddEventHandler(protocol, new Action<bool>(on => flags[e.Name] = on));
                }
                protocol.ForceStateUpdated += s => flags["Force"] = s;
                protocol.EngineStateUpdated += s => flags["Engine"] = s;

                var car = new CarInfo { IMEI = "861234050123457", SecretKey = "Ab12", ServerAddress = "127.0.0.2" };
                Task<EServerConnectionResult> unreachable = world.Phone.OnUi(() => protocol.ConnectAsync(car, "4321"));
                Assert.ThrowsAny<SocketException>(() => unreachable.GetAwaiter().GetResult());
                car.ServerAddress = "127.0.0.1";    // the next try reaches the server
                Task<EServerConnectionResult> connecting = world.Phone.OnUi(() => protocol.ConnectAsync(car, "4321"));
                Assert.True(world.Phone.WaitUntil(() => listener.Pending(), 5000));
                using var client = listener.AcceptTcpClient();
                var stream = client.GetStream();
                var reader = new StreamReader(stream, Encoding.ASCII);
                void Send(string key, string text)
                {
                    byte[] line = Encoding.ASCII.GetBytes(crypto.EncryptString(text, key) + "\n");
                    stream.Write(line, 0, line.Length);
                }
                string Read(string key) => crypto.DecryptString(reader.ReadLine(), key).TrimEnd('\0', ' ');

                Send("1234567890ABCDEF", "RDY=XYZ1234");
                Assert.StartsWith("ID:DID:null;IMEI:861234050123457;", Read("1234567890AXYZ12"));
                Send("1234567890AXYZ12", "REGISTER=R1x");
                Send("1234567890AXYZ12", "CONNECT");
                Assert.Equal("CODE:4321", Read("123456R1x%%XYZ12"));
                Assert.Equal("IMEI:861234050123457", Read("123456R1x%%XYZ12"));
                Send("Ab12%%R1x%%XYZ12", "MODEL=iS80-1");
                Assert.True(world.Phone.WaitUntil(() => connecting.IsCompleted, 5000));
                Assert.Equal(EServerConnectionResult.ConnectionSuccessfull, connecting.Result);

                foreach (var (state, force, engine, on) in new[]
                {
                    ("FIDOP", EForceState.Forced, EEngineState.Stopped, new[] { "DriverDoorOpenStateChanged", "EnginePreheatingStateUpdated" }),
                    ("fdIPIHIBIIOLO1O2O3PSABRr", EForceState.UnforcedWithCancel, EEngineState.Starting, stateEvents.Select(e => e.Name).Except(new[] { "DriverDoorOpenStateChanged", "EnginePreheatingStateUpdated" }).ToArray()),
                    ("D", EForceState.Unforced, EEngineState.Started, new string[0]),
                })
                {
                    world.Phone.OnUi(() => flags.Clear());
                    Send("Ab12%%R1x%%XYZ12", "STATE=" + state);
                    Assert.True(world.Phone.WaitUntil(() => flags.ContainsKey("Engine"), 5000), state);
                    world.Phone.OnUi(() =>
                    {
                        Assert.Equal(force, flags["Force"]);
                        Assert.Equal(engine, flags["Engine"]);
                        Assert.Equal(on.OrderBy(n => n), flags.Where(f => true.Equals(f.Value)).Select(f => f.Key).OrderBy(n => n));
                    });
                }

                // A line that comes in two reads is taken whole.
                world.Phone.OnUi(() => flags.Clear());
                byte[] split = Encoding.ASCII.GetBytes(crypto.EncryptString("STATE=F", "Ab12%%R1x%%XYZ12") + "\n");
                stream.Write(split, 0, 8);
                Task.Delay(300).Wait();
                stream.Write(split, 8, split.Length - 8);
                Assert.True(world.Phone.WaitUntil(() => flags.ContainsKey("Force"), 5000));
                Assert.Equal(EForceState.Forced, world.Phone.OnUi(() => flags["Force"]));

                TcpClient Relogin()
                {
                    var next = listener.AcceptTcpClient();
                    stream = next.GetStream();
                    reader = new StreamReader(stream, Encoding.ASCII);
                    Send("1234567890ABCDEF", "RDY=XYZ1234");
                    Read("1234567890AXYZ12");
                    Send("1234567890AXYZ12", "CONNECT");
                    Read("123456R1x%%XYZ12");
                    Read("123456R1x%%XYZ12");
                    return next;
                }

                // The line drops: the pings find it down and log in again; that ends in WRONGCODE, and
                // the ping then sends nothing and fails nowhere.
                var errors = new StringWriter();
                var stderr = Console.Error;
                Console.SetError(errors);
                client.Close();
                Assert.True(world.Phone.WaitUntil(() => { protocol.PingImmediatelly(); return listener.Pending(); }, 5000));
                using (Relogin())
                {
                    Send("Ab12%%R1x%%XYZ12", "WRONGCODE");
                    Assert.True(world.Phone.WaitUntil(() => !protocol.ServerConnectionWasEstablished, 5000));
                    Task.Delay(500).Wait();
                }
                Console.SetError(stderr);
                Assert.DoesNotContain("Exception", errors.ToString());
                world.Phone.OnUi(() => protocol.Disconnect());
            }
            finally
            {
                listener.Stop();
            }
        }

        private static PinCodeViewModel PinPage() => Find<PinCodeView>(Application.Current.MainPage).BindingContext as PinCodeViewModel;

        private static T Find<T>(Element element) where T : Element
        {
            return element as T ?? element.LogicalChildren.Select(Find<T>).FirstOrDefault(e => e != null);
        }
    }
}
