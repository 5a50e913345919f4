// The SystemApiV2 settings pages (notifications, automatic engine start, system information): what reaches the car server on leaving.
using System;
using System.Linq;
using MagnuM.Enums;
using MagnuM.Servers;
using MagnuM.ViewModels;
using Xamarin.Forms;
using Xunit;
using Strings = MagnuM.Resources.Strings;

namespace MagnuM.Tests
{
    public class AutoStartTests
    {
        /// <summary>
        /// The car reports the disarm-call delay as "off": the page shows the voice minimum (1 s).
        /// </summary>
        [Fact]
        public void NotificationSettingsAreSentOnLeaving()
        {
            using var world = new World();
            world.New.Settings["ALERT_DISARM"] = "off";
            var vm = Open<AppSettingNotificationSettingViewModel>(world, "Notifications");
            Assert.Equal(1, world.Phone.OnUi(() => vm.Settings[0].GuardOffNotificationTimeValue));
            Assert.Equal("UAH", world.Phone.OnUi(() => vm.Settings[1].CriticalBalanceCurrency));

            world.Phone.OnUi(() =>
            {
                vm.Settings[0].BatteryDischargedNotifSettingsOn = true;
                vm.Settings[0].GuardOffNotificationTimeValue = 9;
                vm.Settings[1].AlarmTriggeredNotifSettingsOn = false;
                vm.Settings[1].WarningSensorZonesTriggeredNotifSettingsOn = true;
                vm.Settings[1].CriticalBalanceValue = 200;
            });
            world.Do("back");

            Reaches(world, "NOTIFICAT_CALL", "1111");
            Reaches(world, "ALERT_DISARM", "9");
            Reaches(world, "NOTIFICAT_SMS", "010111");
            Reaches(world, "ALERT_CRITIC_BALANCE", "200");
            Assert.DoesNotContain("-- toast", world.Phone.Screen());
        }

        /// <summary>
        /// Run time, the cooling rule's autostop, a new schedule row made a Wednesday 06:45 cooling
        /// start, the first stored row deleted; then, the schedule switched off, RASPSTART goes empty.
        /// </summary>
        [Fact]
        public void AutomaticStartSettingsAreSentOnLeaving()
        {
            using var world = new World();
            var vm = Open<AppSettingAutoRunningEngineViewModel>(world, "Engine autostart");
            Assert.Equal(2, world.Phone.OnUi(() => vm.ScheduleItems.Count));
            Assert.Equal(-15f, world.Phone.OnUi(() => vm.EngineItems[0].AutorunValue));

            world.Phone.OnUi(() =>
            {
                vm.IsOpenedState = false;
                vm.EngineWorkDuration = 25;
                vm.EngineItems[1].IsAutostopEnabled = true;
                vm.EngineItems[1].AutostopValue = 25.5f;
                vm.AddActionCommand.Execute(null);
                var row = vm.ScheduleItems.Last();
                row.WeekDay = DayOfWeek.Wednesday;
                row.TimeSchedule = new TimeSpan(6, 45, 0);
                row.Schedule = EAutorunType.Cooling;
                vm.DeleteButtonCommand.Execute(vm.ScheduleItems[0].Guid);
            });
            world.Do("back");

            Reaches(world, "ENGTIME", "0,25");
            Reaches(world, "AUTOSTART1", "1,-15,1,60");
            Reaches(world, "AUTOSTART2", "0,30,1,25.5");
            Reaches(world, "RASPSTART", "5.1800.3,3.0645.2");

            vm = Open<AppSettingAutoRunningEngineViewModel>(world, "Engine autostart", login: false);
            Assert.Equal(new[] { DayOfWeek.Friday, DayOfWeek.Wednesday }, world.Phone.OnUi(() => vm.ScheduleItems.Select(s => s.WeekDay).ToArray()));
            world.Phone.OnUi(() => vm.IsOpenedScheduleState = false);
            world.Do("back");
            Reaches(world, "RASPSTART", "");
            Assert.DoesNotContain("-- toast", world.Phone.Screen());
        }

        [Fact]
        public void TheScheduleHoldsAtMostFourteenRows()
        {
            using var world = new World();
            var vm = Open<AppSettingAutoRunningEngineViewModel>(world, "Engine autostart");

            world.Phone.OnUi(() =>
            {
                for (int i = vm.ScheduleItems.Count; i < 13; i++)
                {
                    vm.AddActionCommand.Execute(null);
                }
            });
            Assert.True(world.Phone.OnUi(() => vm.CanAddNewScheduleItem));
            world.Do("tap \"(schedule_add)\"");
            Assert.Equal(14, world.Phone.OnUi(() => vm.ScheduleItems.Count));
            Assert.False(world.Phone.OnUi(() => vm.CanAddNewScheduleItem));
            Assert.DoesNotContain("(schedule_add)", world.Phone.Screen());

            world.Phone.OnUi(() => vm.DeleteButtonCommand.Execute(vm.ScheduleItems[3].Guid));
            Assert.True(world.Phone.OnUi(() => vm.CanAddNewScheduleItem));
            world.See("tap: (schedule_add)");
        }

        /// <summary>
        /// AVFUNCT 10110010: engine, block, preheater and channel 3 on; trunk, channels 1-2, alarm off.
        /// </summary>
        [Fact]
        public void SystemInformationShowsTheFunctionsOfAvfunct()
        {
            using var world = new World();
            world.New.AvFunct = "10110010";
            var vm = Open<SystemInformationViewModel>(world, "System information");

            var shown = world.Phone.OnUi(() => vm.Options.ToDictionary(o => o.OptionName, o => o.IsEnable));
            Assert.Equal(8, shown.Count);
            Assert.True(shown[Strings.General.StartEngine]);
            Assert.False(shown[Strings.General.OpenTrunk]);
            Assert.True(shown[Strings.General.BlockEngine]);
            Assert.True(shown[Strings.General.StartingPreheater]);
            Assert.False(shown[Strings.General.ControlOfAddChanelOne]);
            Assert.False(shown[Strings.General.ControlOfAddChanelTwo]);
            Assert.True(shown[Strings.General.ControlOfAddChanelThree]);
            Assert.False(shown[Strings.General.ControlOfAlarm]);
            world.See($"row: {Strings.General.OpenTrunk}\n");
            world.See($"row: {Strings.General.StartEngine} (confirm_blue)");
        }

        /// <summary>
        /// Logs in to the new-model car (unless already in), opens the right menu's Settings and the
        /// link, and returns the page's view model as the app built it.
        /// </summary>
        private static T Open<T>(World world, string link, bool login = true)
        {
            if (login)
            {
                world.AddCarAndLogin(world.New);
                world.See("== RootView");
                world.Do("tap \"(navbar_menu_settings)\"", "tap Settings");
            }
            world.See($"tap: {link}");
            world.Do($"tap \"{link}\"");
            Assert.True(world.Phone.WaitUntil(() => Application.Current.MainPage.Navigation.NavigationStack.Last().BindingContext is T), world.Phone.Screen());
            return world.Phone.OnUi(() => (T)Application.Current.MainPage.Navigation.NavigationStack.Last().BindingContext);
        }

        /// <summary>
        /// Waits until the car server holds the value the app sent on leaving.
        /// </summary>
        private static void Reaches(World world, string name, string value)
        {
            Car car = world.New;
            string Held()
            {
                lock (car)
                {
                    return car.Settings.TryGetValue(name, out string held) ? held : null;
                }
            }
            Assert.True(world.Phone.WaitUntil(() => Held() == value, 5000), $"{name}={Held()}, expected {value}");
        }
    }
}
