using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MagnuM.Resources.Strings;
using Xunit;

namespace MagnuM.Tests
{
    public class StringsTests
    {
        /// <summary>
        /// The strings the app formats, with the number of arguments their callers pass: string.Format
        /// in MapViewModel (durations, volts, fuel), MainViewModel (EngineStartFailTitle) and
        /// FuelLevelStringFormatConverter; NullableStringFormatConverter's ConverterParameter in MainView
        /// and MainViewHeaderControl; binding string formats in EngineDetailView, SensorsDetailView,
        /// NotificationsSettingsDetailView, AutoRunningEngineView and AppSettingAdditionalChanelView.
        /// </summary>
        private static readonly Dictionary<string, int> Formats = new Dictionary<string, int>
        {
            [nameof(General.HoursMinutesSecondsFormat)] = 3,
            [nameof(General.MinutesSecondsFormat)] = 2,
            [nameof(General.VoltsStringFormat)] = 1,
            [nameof(General.CelsiusStringFormat)] = 1,
            [nameof(General.DefaultStringFormat)] = 1,
            [nameof(General.EvenStringFormat)] = 1,
            [nameof(General.EngineStartFailTitle)] = 1,
            [nameof(General.EngineStartingFormat)] = 1,
            [nameof(General.EngineJammingFormat)] = 1,
            [nameof(General.ErrorAdditionalChanel)] = 1,
        };

        private static IEnumerable<PropertyInfo> Strings => typeof(General)
            .GetProperties(BindingFlags.Public | BindingFlags.Static).Where(p => p.PropertyType == typeof(string));

        /// <summary>
        /// Every string has a text, and only the formatted ones hold placeholders (elsewhere "{0}" would
        /// show as is).
        /// </summary>
        [Fact]
        public void EveryStringHasAText()
        {
            Assert.True(Strings.Count() > 200);
            foreach (PropertyInfo property in Strings)
            {
                var value = (string)property.GetValue(null);
                Assert.False(string.IsNullOrWhiteSpace(value), property.Name);
                Assert.True(Formats.ContainsKey(property.Name) || !value.Contains('{'), $"{property.Name}: {value}");
            }
        }

        /// <summary>
        /// Each format string formats with as many arguments as its callers pass, and shows every one.
        /// </summary>
        [Fact]
        public void EveryFormatStringShowsTheArgumentsItsCallersPass()
        {
            foreach (var (name, count) in Formats)
            {
                var format = (string)typeof(General).GetProperty(name).GetValue(null);
                object[] args = Enumerable.Range(0, count).Select(i => (object)(1001 + i * 111)).ToArray();
                string text = string.Format(format, args);
                Assert.All(args, a => Assert.Contains(a.ToString(), text));
            }
        }
    }
}
