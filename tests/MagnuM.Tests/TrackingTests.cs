using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MagnuM.Enums;
using MagnuM.Models;
using MagnuM.Objects;
using MagnuM.Servers;
using MagnuM.Services.SystemSetup;
using MagnuM.Services.Tracking;
using Xunit;

namespace MagnuM.Tests
{
    public class TrackingTests
    {
        /// <summary>
        /// Adding the iS80-1 through the app's CarSystemsSetupsService registers it with the tracking
        /// stand-in and stores it; the calendar's days are the file's days, the 12th's track comes back
        /// with its start, stop, parking and finish, the 11th (parking only) as a parking point, and a
        /// day without points fails. With the stand-in stopped, the id lookup fails with its ErrorId and
        /// exception, a new sign-in is a NetError, and adding a car is a NetError and stores nothing.
        /// </summary>
        [Fact]
        public void AddingACarRegistersItAndItsTrackDaysLoad()
        {
            using var world = new World(servers: false);
            using var tracking = TrackingServer.Start(world.Cars, 8090);
            var setups = world.Phone.OnUi(() => App.Resolve<ICarSystemsSetupsService>());
            var gps = world.Phone.OnUi(() => App.Resolve<IGpsTrackingService>());
            var car = new CarInfo { CarName = "Car", IMEI = world.New.Imei, SecretKey = world.New.SecretKey, ServerAddress = "127.0.0.1" };

            Assert.Equal(ECarChangesResult.Success, Await(world, () => setups.AddSystemAsync(car)));
            Assert.Same(car, world.Phone.OnUi(() => setups.Cars.Single()));

            string id = Await(world, () => gps.GetTrackingSystemIdAsync(car)).Result;
            Assert.False(string.IsNullOrEmpty(id));
            DateTime[] days = Await(world, () => gps.GetActiveTrackingDaysAsync(id)).Result;
            Assert.Equal(world.New.Track.Select(p => p.Time.Date).Distinct(), days.OrderBy(d => d));

            var day12 = Await(world, () => gps.GetTrakAsync(id, new DateTime(2026, 12, 12)));
            Assert.True(day12.IsSuccess);
            Assert.Equal(new[] { EMapPointType.Start, EMapPointType.Track, EMapPointType.Stopping, EMapPointType.Track, EMapPointType.Parking,
                EMapPointType.Track, EMapPointType.Track, EMapPointType.Finish }, day12.Result.Tracks.Single().Select(p => p.PointType));
            var day11 = Await(world, () => gps.GetTrakAsync(id, new DateTime(2026, 12, 11))).Result;
            Assert.Null(day11.Tracks);
            Assert.Equal(new DateTime(2026, 12, 11, 18, 0, 0), day11.ParkingPoint.Time);
            Assert.False(Await(world, () => gps.GetTrakAsync(id, new DateTime(2026, 12, 10))).IsSuccess);

            tracking.Dispose();
            var failed = Await(world, () => gps.GetTrackingSystemIdAsync(car));
            Assert.False(failed.IsSuccess);
            Assert.Null(failed.Result);
            Assert.Equal("GetTrackingSystemIdAsync_HttpRequestException", failed.ErrorId);
            Assert.NotNull(failed.Exception);
            Assert.False(string.IsNullOrEmpty(failed.Message));
            var newAuth = Await(world, () => App.Resolve<GpsTrackingService>().AuthorizeAsync("phone-1"));
            Assert.False(newAuth.IsSuccess);
            Assert.Equal(ETrackServiceAuthResult.NetError, newAuth.Result);
            var other = new CarInfo { CarName = "Old", IMEI = world.Old.Imei, SecretKey = world.Old.SecretKey };
            Assert.Equal(ECarChangesResult.NetError, Await(world, () => setups.AddSystemAsync(other)));
            Assert.Single(world.Phone.OnUi(() => setups.Cars.ToList()));
        }

        /// <summary>
        /// One day's points as the tracking service sends them, split by the app's GpsTrackingService:
        /// the morning drive keeps its stop run (08:10 and 08:10:30) as one 5-minute stop and its parking
        /// run (08:20 to 09:00) as one parking point lasting until 10:00, as gaps beside parking never
        /// split; the 85-minute gap between moving points starts a new track, whose stop followed by
        /// movement 2 s later is dropped; the lone 13:00 point is a one-point track and dropped. A day of
        /// parking points only gives no track and its last point as the parking point.
        /// </summary>
        [Fact]
        public void PointsAreSplitIntoTracksWithStopsAndParking()
        {
            var day = new DateTime(2026, 12, 1);
            var file = new CarsFile
            {
                Cars =
                {
                    new Car
                    {
                        Imei = "861234050123457", SecretKey = "A1b2C3", Track = new[]
                        {
                            (8, 0, 0, 0), (8, 5, 0, 0), (8, 10, 0, 1), (8, 10, 30, 4), (8, 15, 0, 0), (8, 20, 0, 2), (8, 40, 0, 3), (9, 0, 0, 7),
                            (10, 0, 0, 0), (10, 5, 0, 0),
                            (11, 30, 0, 0), (11, 35, 0, 1), (11, 35, 2, 0), (11, 40, 0, 0),
                            (13, 0, 0, 0),
                            (14, 30, 0, 0), (14, 35, 0, 0),
                            (33, 0, 0, 2), (42, 0, 0, 2)
                        }.Select(p => new TrackPoint { Time = day.AddHours(p.Item1).AddMinutes(p.Item2).AddSeconds(p.Item3), FSource = p.Item4, Latitude = 50, Longitude = 30 }).ToList()
                    }
                }
            };
            using var world = new World(servers: false);
            using var tracking = TrackingServer.Start(file, 8090);
            var setups = world.Phone.OnUi(() => App.Resolve<ICarSystemsSetupsService>());
            var gps = world.Phone.OnUi(() => App.Resolve<IGpsTrackingService>());
            var car = new CarInfo { CarName = "Car", IMEI = "861234050123457", SecretKey = "A1b2C3" };
            Assert.Equal(ECarChangesResult.Success, Await(world, () => setups.AddSystemAsync(car)));
            string id = Await(world, () => gps.GetTrackingSystemIdAsync(car)).Result;

            IList<MapPointModel[]> tracks = Await(world, () => gps.GetTrakAsync(id, day)).Result.Tracks;

            Assert.Equal(new[] { "08:00 Start", "08:05 Track", "08:10 Stopping 00:05", "08:15 Track", "08:20 Parking 01:40", "10:00 Track", "10:05 Finish" },
                tracks[0].Select(Text));
            Assert.Equal(new[] { "11:30 Start", "11:35 Track", "11:40 Finish" }, tracks[1].Select(Text));
            Assert.Equal(new[] { "14:30 Start", "14:35 Finish" }, tracks[2].Select(Text));
            Assert.Equal(3, tracks.Count);

            RawTracksInfo parkingOnly = Await(world, () => gps.GetTrakAsync(id, day.AddDays(1))).Result;
            Assert.Null(parkingOnly.Tracks);
            Assert.Equal(day.AddHours(42), parkingOnly.ParkingPoint.Time);
        }

        /// <summary>
        /// The add form's checks on the screen: all empty, or the shown server address empty, gives
        /// FillAllEntry; a bad name, IMEI, key and address each get their red label and are named in the
        /// InvalidData alert; values at the limits pass (no labels), one past them or with a wrong character fails
        /// again; a hidden (bad) address is not checked, so the add goes on to the stopped tracking service.
        /// </summary>
        [Fact]
        public void TheAddFormChecksEmptyFieldsThenFormats()
        {
            using var world = new World(servers: false);
            world.Begin();
            world.Do("tap \"Add system\"");
            string[] labels = { "Enter a name", "The IMEI has 15 digits", "Invalid secret key", "Invalid server address" };

            world.Do("tap Add");
            world.See("Fill in all fields.");
            world.Answer("OK");
            world.Do("type Name Car", "type IMEI 356938035643809", "type \"Secret key\" K7Q2M", "tap \"Show additional settings\"", "tap Add");
            world.See("Fill in all fields.");
            world.Answer("OK");

            world.Do($"type Name {new string('n', 26)}", "type IMEI 35693803564380", "type \"Secret key\" K7Q", "type \"Server address\" 127.0.0.1:8082", "tap Add");
            string screen = world.See("Invalid data: Name,  IMEI,  Secret key,  Server address");
            Assert.All(labels, l => Assert.Contains(l, screen));
            world.Answer("OK");

            world.Do($"type Name {new string('n', 25)}", "type IMEI 356938-035643/809", "type \"Secret key\" A-1/b2", $"type \"Server address\" {new string('a', 46)}.com");
            screen = world.Phone.Screen();
            Assert.All(labels, l => Assert.DoesNotContain(l, screen));
            world.Do("type IMEI 3569380356438091234", "type \"Secret key\" A1b2C3D", $"type \"Server address\" {new string('a', 47)}.com", "tap Add");
            world.See("Invalid data: IMEI,  Secret key,  Server address");
            world.Answer("OK");
            world.Do("type IMEI 35693803564380A", "type \"Secret key\" K7Q_2", "tap Add");
            world.See("Invalid data: IMEI,  Secret key,  Server address");
            world.Answer("OK");

            world.Do("type IMEI 356938035643809", "type \"Secret key\" K7Q2M", "tap \"Hide additional settings\"", "tap Add");
            world.See("The server is unavailable.");
        }

        private static T Await<T>(World world, Func<Task<T>> call)
        {
            Task<T> task = world.Phone.OnUi(call);
            Assert.True(world.Phone.WaitUntil(() => task.IsCompleted, 35000), "no answer");
            return task.Result;
        }

        private static string Text(MapPointModel p) => $"{p.Time:HH:mm} {p.PointType}" + (p.Duration.HasValue && p.PointType != EMapPointType.Start && p.PointType != EMapPointType.Finish ? $" {p.Duration:hh\\:mm}" : "");
    }
}
