/*
 * Drives the app through the World harness to test its lifecycle. Going to the background starts a
 * disconnect service that resume stops, and a long stay in the background drops the server
 * connection. Switching the network off and on drops and restores the connection. Services are
 * read through App.Resolve inside Phone.OnUi.
 */
using MagnuM.Droid.Services.Backgrounding;
using MagnuM.Services.Backgrounding;
using MagnuM.Services.SystemManager;
using MagnuM.Services.SystemSetup;
using Xunit;

namespace MagnuM.Tests
{
    public class LifecycleTests
    {
        [Fact]
        public void ResumeBeforeTheDelayKeepsTheSession()
        {
            using var world = new World();
            world.AddCarAndLogin(world.New);
            world.See("] Disarm");

            world.Do("sleep");
            // Right after sleep, the resolved service must be the Android implementation and
            // already running; the pattern match fails the test on any other registration.
            Assert.True(world.Phone.OnUi(() => App.Resolve<IBackgroundDisconnectService>() is AndroidBackgroundDisconnectService service && service.IsRunning));
            world.Do("resume");

            // Polled rather than read once, because the stop may come some time after resume.
            Assert.True(world.Phone.WaitUntil(() => !App.Resolve<IBackgroundDisconnectService>().IsRunning));
            Assert.True(world.Phone.OnUi(() => App.Resolve<ISystemManager>().ServerConnectionWasEstablished));
            world.Do("tap Disarm");
            world.See("] Arm");
            Assert.Contains("== RootView", world.Phone.Screen());
        }

        /// <summary>
        /// Waits the app's real three minutes in the background. With "Remember PIN" on, the logout
        /// keeps the PIN and the PIN page logs in again by itself.
        /// </summary>
        [Fact]
        public void ResumeAfterTheDelayLogsOutToThePinPageKeepingTheSavedPin()
        {
            using var world = new World();
            world.AddCarAndLogin(world.New);
            world.See("== RootView");
            world.RememberPin();
            world.See("== RootView");

            world.Do("sleep");
            // The long timeout lets the wait outlast the background delay. The next assert checks
            // that the connection is already gone before resume.
            Assert.True(world.Phone.WaitUntil(() => !App.Resolve<IBackgroundDisconnectService>().IsRunning, 200000));
            Assert.False(world.Phone.OnUi(() => App.Resolve<ISystemManager>().ServerConnectionWasEstablished));
            world.Do("resume");

            // The PIN page shows first, then gives way to RootView with no input.
            world.See("== PinCodeView");
            Assert.Equal(world.New.Pin, world.Phone.OnUi(() => App.Resolve<ICarSystemsSetupsService>().PinCode));
            world.See("== RootView");
            Assert.True(world.Phone.OnUi(() => App.Resolve<ISystemManager>().ServerConnectionWasEstablished));
        }

        [Fact]
        public void NetworkOffDisconnectsAndNetworkOnReconnects()
        {
            using var world = new World();
            world.AddCarAndLogin(world.New);
            world.See("] Disarm");

            world.Do("network off");
            // Checked without waiting, so the drop must follow network off at once; the command
            // then fails with a toast.
            Assert.False(world.Phone.OnUi(() => App.Resolve<ISystemManager>().ServerConnectionWasEstablished));
            world.Do("tap Disarm");
            world.See("-- toast:");

            world.Do("network on");
            Assert.True(world.Phone.WaitUntil(() => App.Resolve<ISystemManager>().ServerConnectionWasEstablished));
            world.Do("tap Disarm");
            world.See("] Arm");
        }
    }
}
