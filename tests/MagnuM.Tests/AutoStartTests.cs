// The SystemApiV2 settings pages (notifications, automatic engine start, system information): what reaches the car server on leaving.
using System;
using System.Linq;
using MagnuM.Enums;
using MagnuM.ViewModels;
using Xunit;
using Strings = MagnuM.Resources.Strings;

namespace MagnuM.Tests
{
    /// <summary>
    /// Each test changes a settings page's view model on the UI thread, leaves with "back", and
    /// then checks the values the car server stored with `World.Setting`. "-- toast" must stay off
    /// the screen, so the send raised no error toast.
    /// </summary>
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
            world.AddCarAndLogin(world.New);
            world.Open<AppSettingsViewModel>("Settings");
            var vm = world.Open<AppSettingNotificationSettingViewModel>("Notifications", menu: false);
            // Index 0 of `Settings` holds the call and disarm options, and index 1 holds the SMS
            // and balance ones, as the writes below show.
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
            // Nothing is sent while the page is open; leaving it is what hands the edits to the
            // car server.
            world.Do("back");

            // `NOTIFICAT_CALL` comes back as sent, even though only the battery option on the
            // first entry was switched on.
            world.Holds(() => World.Setting(world.New, "NOTIFICAT_CALL"), "1111");
            // The 9 s set above replaces the car's "off".
            world.Holds(() => World.Setting(world.New, "ALERT_DISARM"), "9");
            world.Holds(() => World.Setting(world.New, "NOTIFICAT_SMS"), "010111");
            // The balance threshold goes as a bare number; the currency read above is not part of
            // it.
            world.Holds(() => World.Setting(world.New, "ALERT_CRITIC_BALANCE"), "200");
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
            world.AddCarAndLogin(world.New);
            world.Open<AppSettingsViewModel>("Settings");
            var vm = world.Open<AppSettingAutoRunningEngineViewModel>("Engine autostart", menu: false);
            // The car server starts with two stored schedule rows, which the delete below and the
            // reread later depend on.
            Assert.Equal(2, world.Phone.OnUi(() => vm.ScheduleItems.Count));
            Assert.Equal(-15f, world.Phone.OnUi(() => vm.EngineItems[0].AutorunValue));

            world.Phone.OnUi(() =>
            {
                // The autostart switch is turned off before the duration changes, and both reach
                // `ENGTIME` together.
                vm.IsOpenedState = false;
                vm.EngineWorkDuration = 25;
                vm.EngineItems[1].IsAutostopEnabled = true;
                vm.EngineItems[1].AutostopValue = 25.5f;
                vm.AddActionCommand.Execute(null);
                var row = vm.ScheduleItems.Last();
                row.WeekDay = DayOfWeek.Wednesday;
                row.TimeSchedule = new TimeSpan(6, 45, 0);
                row.Schedule = EAutorunType.Cooling;
                // Rows are deleted by `Guid`, so deleting the first stored row leaves the other
                // stored row and the new one.
                vm.DeleteButtonCommand.Execute(vm.ScheduleItems[0].Guid);
            });
            world.Do("back");

            world.Holds(() => World.Setting(world.New, "ENGTIME"), "0,25");
            // The first engine item was not touched, so its stored -15 comes back unchanged.
            world.Holds(() => World.Setting(world.New, "AUTOSTART1"), "1,-15,1,60");
            // The second item's autostop was turned on and set to 25.5, and both show up at the
            // end of its value.
            world.Holds(() => World.Setting(world.New, "AUTOSTART2"), "0,30,1,25.5");
            // The remaining stored row is sent first, then the new row, whose part 3.0645 carries
            // Wednesday's `DayOfWeek` value 3 and the time 06:45.
            world.Holds(() => World.Setting(world.New, "RASPSTART"), "5.1800.3,3.0645.2");

            vm = world.Open<AppSettingAutoRunningEngineViewModel>("Engine autostart", menu: false);
            // Reopening the page reads the schedule back from the car: the kept Friday row, then
            // the Wednesday row.
            Assert.Equal(new[] { DayOfWeek.Friday, DayOfWeek.Wednesday }, world.Phone.OnUi(() => vm.ScheduleItems.Select(s => s.WeekDay).ToArray()));
            world.Phone.OnUi(() => vm.IsOpenedScheduleState = false);
            world.Do("back");
            // With the schedule switched off, leaving sends an empty `RASPSTART`, though the rows
            // still exist on the page.
            world.Holds(() => World.Setting(world.New, "RASPSTART"), "");
            Assert.DoesNotContain("-- toast", world.Phone.Screen());
        }

        [Fact]
        public void TheScheduleHoldsAtMostFourteenRows()
        {
            using var world = new World();
            world.AddCarAndLogin(world.New);
            world.Open<AppSettingsViewModel>("Settings");
            var vm = world.Open<AppSettingAutoRunningEngineViewModel>("Engine autostart", menu: false);

            world.Phone.OnUi(() =>
            {
                // The loop starts at the current count, so with two stored rows it adds 11 and
                // stops at 13, one short of the limit.
                for (int i = vm.ScheduleItems.Count; i < 13; i++)
                {
                    vm.AddActionCommand.Execute(null);
                }
            });
            Assert.True(world.Phone.OnUi(() => vm.CanAddNewScheduleItem));
            // The 14th row is added through the on-screen button, so the test also shows the
            // button hides once the limit is reached.
            world.Do("tap \"(schedule_add)\"");
            Assert.Equal(14, world.Phone.OnUi(() => vm.ScheduleItems.Count));
            Assert.False(world.Phone.OnUi(() => vm.CanAddNewScheduleItem));
            Assert.DoesNotContain("(schedule_add)", world.Phone.Screen());

            // Deleting any one row brings the count back under 14 and turns adding on again.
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
            world.AddCarAndLogin(world.New);
            world.Open<AppSettingsViewModel>("Settings");
            var vm = world.Open<SystemInformationViewModel>("System information", menu: false);

            var shown = world.Phone.OnUi(() => vm.Options.ToDictionary(o => o.OptionName, o => o.IsEnable));
            // There are eight options, one for each digit of `AvFunct`.
            Assert.Equal(8, shown.Count);
            Assert.True(shown[Strings.General.StartEngine]);
            Assert.False(shown[Strings.General.OpenTrunk]);
            Assert.True(shown[Strings.General.BlockEngine]);
            Assert.True(shown[Strings.General.StartingPreheater]);
            Assert.False(shown[Strings.General.ControlOfAddChanelOne]);
            Assert.False(shown[Strings.General.ControlOfAddChanelTwo]);
            Assert.True(shown[Strings.General.ControlOfAddChanelThree]);
            Assert.False(shown[Strings.General.ControlOfAlarm]);
            // A disabled option's row ends right after its name, while an enabled one carries the
            // `confirm_blue` mark.
            world.See($"row: {Strings.General.OpenTrunk}\n");
            world.See($"row: {Strings.General.StartEngine} (confirm_blue)");
        }
    }
}
