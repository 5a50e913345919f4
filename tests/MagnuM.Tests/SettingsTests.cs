// The right side menu's pages (phones, sensors, settings, channel names): what reaches the car server or the storage on leaving.
using System.Linq;
using MagnuM.Enums;
using MagnuM.Services.SystemSetup;
using MagnuM.ViewModels;
using Xunit;
using Strings = MagnuM.Resources.Strings;

namespace MagnuM.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// The old model sends the ten numbers one by one, the GSM channel (PHONE0) last.
        /// </summary>
        [Fact]
        public void PhonesAreSentOnLeavingAndShownAgain()
        {
            using var world = new World();
            world.AddCarAndLogin(world.Old);
            var vm = world.Open<PhonesViewModel>("Phones");
            Assert.Equal("*111#", world.Phone.OnUi(() => vm.PhonesItems[2].FirstTelephone));

            world.Phone.OnUi(() =>
            {
                vm.PhonesItems[0].SecondTelephone = "+380509998877";
                vm.PhonesItems[3].FirstTelephone = "+380501110000";
            });
            world.Do("tap \"(back)\"");

            world.Holds(() => world.Old.Phones[0], "+380501110000");
            Assert.Equal("+380509998877", world.Old.Phones[2]);
            vm = world.Open<PhonesViewModel>("Phones");
            Assert.Equal("+380509998877", world.Phone.OnUi(() => vm.PhonesItems[0].SecondTelephone));
            Assert.Equal("+380501110000", world.Phone.OnUi(() => vm.PhonesItems[3].FirstTelephone));
            Assert.DoesNotContain("-- toast", world.Phone.Screen());
        }

        /// <summary>
        /// The new model has no GSM channel group and one customer-service number; with the network
        /// off the save fails with its toast and nothing reaches the car.
        /// </summary>
        [Fact]
        public void PhonesOfTheNewModelAndAFailedSave()
        {
            using var world = new World();
            world.AddCarAndLogin(world.New);
            var vm = world.Open<PhonesViewModel>("Phones");
            Assert.Equal(3, world.Phone.OnUi(() => vm.PhonesItems.Count));

            world.Phone.OnUi(() => vm.PhonesItems[2].FirstTelephone = "*100#");
            world.Do("tap \"(back)\"");
            world.Holds(() => world.New.Phones[7], "*100#");

            vm = world.Open<PhonesViewModel>("Phones");
            world.Phone.OnUi(() => vm.PhonesItems[1].SecondTelephone = "+380670000000");
            world.Do("network off", "tap \"(back)\"");
            world.See("toast: " + Strings.General.ServerUnavailableMessage);
            Assert.Equal("", world.New.Phones[5]);
        }

        /// <summary>
        /// Old model: SENSORS with SENSLEVS, each level (char)(79 - level of 0..31).
        /// </summary>
        [Fact]
        public void SensorsOfTheOldModelAreSentAsSensorsAndSenslevs()
        {
            using var world = new World();
            world.AddCarAndLogin(world.Old);
            var vm = world.Open<SensorsViewModel>("Sensors");
            var hit = world.Phone.OnUi(() => vm.Sensors.Single(s => s.SensorType == ECarSensorType.Hit));
            Assert.Equal(new[] { ECarSensorType.Hit, ECarSensorType.Incline, ECarSensorType.Movement, ECarSensorType.Motion, ECarSensorType.Additional },
                world.Phone.OnUi(() => vm.Sensors.Select(s => s.SensorType).ToArray()));
            Assert.Equal(65, world.Phone.OnUi(() => hit.MainZoneValue));

            world.Phone.OnUi(() =>
            {
                hit.WarningZoneSettingsOn = false;
                hit.MainZoneSliderPosition = 80;
            });
            world.Do("tap \"(back)\"");

            world.Holds(() => World.Setting(world.Old, "SENSLEVS"), "s@6Ed@;Ea@;Em@;Ez@;O");
            Assert.Equal("s", World.Setting(world.Old, "SENSORS"));
            vm = world.Open<SensorsViewModel>("Sensors");
            Assert.False(world.Phone.OnUi(() => vm.Sensors[0].WarningZoneSettingsOn));
            Assert.DoesNotContain("-- toast", world.Phone.Screen());
        }

        /// <summary>
        /// New model with GPS: SENS_* in percent and the geofence radius as DISTANCE in metres
        /// (slider position 50 is 3 km).
        /// </summary>
        [Fact]
        public void SensorsOfTheNewModelAreSentAsSensAndDistance()
        {
            using var world = new World();
            world.AddCarAndLogin(world.New);
            var vm = world.Open<SensorsViewModel>("Sensors");
            Assert.Equal(new[] { ECarSensorType.Hit, ECarSensorType.Incline, ECarSensorType.Motion, ECarSensorType.Dimension, ECarSensorType.Additional },
                world.Phone.OnUi(() => vm.Sensors.Select(s => s.SensorType).ToArray()));

            world.Phone.OnUi(() =>
            {
                vm.Sensors[0].WarningZoneSettingsOn = false;
                vm.Sensors[0].MainZoneSliderPosition = 75;
                vm.Sensors[2].MainZoneSliderPosition = 50;
            });
            world.Do("tap \"(back)\"");

            world.Holds(() => World.Setting(world.New, "DISTANCE"), "3000");
            Assert.Equal("s", World.Setting(world.New, "SENSORS"));
            Assert.Equal("75", World.Setting(world.New, "SENS_SHOCK_M"));
            Assert.Equal("30", World.Setting(world.New, "SENS_SHOCK_E"));
            Assert.DoesNotContain("-- toast", world.Phone.Screen());
        }

        /// <summary>
        /// The old model links only the channel names. Remember PIN on stores the PIN and the next
        /// start logs in by itself; off clears it.
        /// </summary>
        [Fact]
        public void RememberPinFillsThePinAtTheNextLogin()
        {
            using var world = new World();
            world.AddCarAndLogin(world.Old);
            var vm = world.Open<AppSettingsViewModel>("Settings");
            Assert.Equal((true, false, false, false), world.Phone.OnUi(() =>
                (vm.IsNeedAdditionalChanel, vm.IsNeedNotificationSettings, vm.IsNeedAutoRunningEngine, vm.IsNeedSystemInformation)));

            world.Phone.OnUi(() => vm.IsSavePassword = true);
            world.Do("tap \"(back)\"");
            world.See("== RootView");
            Assert.Equal("1234", world.Phone.OnUi(() => App.Resolve<ICarSystemsSetupsService>().PinCode));

            world.Restart();
            world.See("== RootView");
            vm = world.Open<AppSettingsViewModel>("Settings");
            Assert.True(world.Phone.OnUi(() => vm.IsSavePassword));
            world.Phone.OnUi(() => vm.IsSavePassword = false);
            world.Do("tap \"(back)\"");
            world.See("== RootView");
            Assert.Null(world.Phone.OnUi(() => App.Resolve<ICarSystemsSetupsService>().PinCode));
        }

        /// <summary>
        /// Names of at most 8 characters; a longer one keeps the page with InvalidData. The new
        /// model links all four settings pages and has a third channel.
        /// </summary>
        [Fact]
        public void ChannelNamesOverEightCharactersKeepThePage()
        {
            using var world = new World();
            world.AddCarAndLogin(world.New);
            var settings = world.Open<AppSettingsViewModel>("Settings");
            Assert.Equal((true, true, true, true), world.Phone.OnUi(() =>
                (settings.IsNeedAdditionalChanel, settings.IsNeedNotificationSettings, settings.IsNeedAutoRunningEngine, settings.IsNeedSystemInformation)));
            var vm = world.Open<AppSettingAdditionalChanelViewModel>("Additional channels", menu: false);
            Assert.True(world.Phone.OnUi(() => vm.IsShowThirdAdditionalChannel));

            world.Phone.OnUi(() =>
            {
                vm.AdditionalChanelOne = "Lights";
                vm.AdditionalChanelThree = "Windows12";
            });
            world.Do("tap \"(back)\"");
            world.See($"dialog: {Strings.General.Error}: {Strings.General.InvalidData} {Strings.General.AdditionalChanelThree}");
            world.Answer(Strings.General.Ok);
            Assert.Contains("== AppSettingAdditionalChanelView", world.Phone.Screen());

            world.Phone.OnUi(() => vm.AdditionalChanelThree = "Windows1");
            world.Do("tap \"(back)\"");
            world.See("== AppSettingsView");
            Assert.Equal("Windows1", world.Phone.OnUi(() => App.Resolve<ICarSystemsSetupsService>().AddChanel3Name));
            world.Do("tap \"(back)\"", "tap \"(navbar_menu_more_options)\"");
            world.See("Lights");
            world.See("Windows1");
        }
    }
}
