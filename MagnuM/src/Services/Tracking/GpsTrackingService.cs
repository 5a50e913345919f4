/*
 * Talks to a GPS tracking REST service through IRestService: it registers and authorizes a device
 * with a password derived from a hash of the device id, keeps the returned bearer token, and then
 * queries tracking systems, active hours and raw track points. Every call goes through
 * RequestAsync, which requires the token unless authorization is switched off, maps the request
 * type to a REST verb, and turns network, HTTP and cancellation exceptions into failed AOResult
 * values while rethrowing JSON parse errors. GetTrakAsync turns one day of server points into map
 * points and splits them into tracks at gaps between telemetry points. It then collapses runs of
 * parking and stopping markers and marks each track's start and finish. AuthorizeAsync has to
 * succeed before any call that needs the token, and the token is cached in the instance for later
 * calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MagnuM.Enums;
using MagnuM.Helpers;
using MagnuM.Models;
using MagnuM.Models.GpsTracking.Requests;
using MagnuM.Models.GpsTracking.Responses;
using MagnuM.Objects;
using MagnuM.Services.Crypto;
using MagnuM.Services.Rest;
using TK.CustomMap;

namespace MagnuM.Services.Tracking
{
    public class GpsTrackingService : IGpsTrackingService
    {
        /// <summary>
        /// Server time ranges are given as whole hours since the Unix epoch, so this divides Unix
        /// seconds into hour numbers and multiplies hour values back into seconds.
        /// </summary>
        private const int SECONDS_IN_HOUR = 3600;

        /// <summary>
        /// Minimum gap between two neighbouring telemetry points that makes BuildldRawTracks start
        /// a new track.
        /// </summary>
        private static readonly TimeSpan ONE_HOUR = TimeSpan.FromHours(1);
        /// <summary>
        /// A stopping marker whose next point arrives within this span, inclusive, is dropped by
        /// FilterStoppingNodes.
        /// </summary>
        private static readonly TimeSpan THREE_SECONDS = TimeSpan.FromSeconds(3);

        private readonly IRestService _restService;
        private readonly IHashGeneratorService _hashGeneratorService;

        /// <summary>
        /// Bearer token set by AuthorizeAsync. It stays null until then and is never cleared here,
        /// so once it is set AuthorizeAsync reports success without sending a request.
        /// </summary>
        private string _token;

        /// <summary>
        /// Selects which IRestService verb RequestAsync calls.
        /// </summary>
        private enum ERequestType
        {
            Post,
            Get,
            Put,
            Delete
        }

        public GpsTrackingService(IRestService restService, IHashGeneratorService hashGeneratorService)
        {
            _restService = restService;
            _hashGeneratorService = hashGeneratorService;
        }

        public async Task<AOResult> RegisterDeviceAsync(string deviceId)
        {
            // The password is the first 20 characters of the device id hash, the same derivation
            // AuthorizeAsync uses, so the two must stay in step. Substring throws if the hash is
            // shorter than 20 characters.
            string passeord = _hashGeneratorService.MakeHash(deviceId).Substring(0, 20);

            // Sent without a token. A 409 Conflict is passed to the REST layer as a status code to
            // ignore.
            var result = await RequestAsync<RegistrationResponse>( ERequestType.Post,
                                                                    "register",
                                                                    new RegistrationRequest
                                                                    {
                                                                        Username = deviceId,
                                                                        Password = passeord
                                                                    },
                                                                    false, logData: $"DeviceId:{deviceId}",
                                                                    statusCodesForIgnore: new[] {HttpStatusCode.Conflict});

            var rval = new AOResult(nameof(RegisterDeviceAsync))
            {
                TrackingResult = false
            };

            if (!result.IsSuccess)
            {
                rval.SetFailure();

                return rval;
            }

            var errors = result.Result.Errors;

            // Registration succeeds when the response has no error list, or when one of its errors
            // says the user already exists. Any other list fails, including an empty one, because
            // Any finds no match.
            if (errors == null || errors.Any(x => x.Code == "exist" && x.Field == "user"))
            {
                rval.SetSuccess();
            }
            else
                rval.SetFailure();

            return rval;
        }

        public async Task<AOResult<ETrackServiceAuthResult>> AuthorizeAsync(string deviceId)
        {
            var result = new AOResult<ETrackServiceAuthResult>(nameof(AuthorizeAsync))
            {
                TrackingResult = false
            };

            // A cached token short-circuits the request.
            if (!string.IsNullOrWhiteSpace(_token))
            {
                result.SetSuccess(ETrackServiceAuthResult.Success);

                return result;
            }

            string password = _hashGeneratorService.MakeHash(deviceId).Substring(0, 20);

            var response = await RequestAsync<AuthorizationResponse>(   ERequestType.Post,
                                                                        "auth",
                                                                        new AuthorizationRequest
                                                                        {
                                                                            GrantType = "password",
                                                                            Username = deviceId,
                                                                            Password = password
                                                                        },
                                                                      false, logData: $"DeviceId:{deviceId}");

            // A failure that carries an exception is reported as a network problem rather than as
            // an authorization failure.
            if (!response.IsSuccess && response.Exception != null)
            {
                result.SetResult(ETrackServiceAuthResult.NetError/* Нет связи*/);

                return result;
            }

            // A response without an error field means the credentials were accepted, and its
            // access token is kept for all later calls.
            if (response.Result.Error == null)
            {
                _token = response.Result.AccessToken;
                result.SetSuccess(ETrackServiceAuthResult.Success);
            }
            else
            {
                result.SetResult(ETrackServiceAuthResult.ServiceAuthFail/* Не удалось подключиться к сервису */);
            }

            return result;
        }

        public async Task<AOResult> AddSystemAsync(CarInfo carInfo)
        {
            // Both parts are required because they are joined into the single IMEI-SecretKey value
            // that is sent to the server.
            if (carInfo == null || string.IsNullOrWhiteSpace(carInfo.IMEI) || string.IsNullOrWhiteSpace(carInfo.SecretKey))
                throw new ArgumentException(nameof(carInfo));

            var response = await RequestAsync<AddSystemResponseItem[]>(ERequestType.Post,
                                                                       "account/systems",
                                                                       new AddSystemRequest
                                                                       {
                                                                           Cmd = "add",
                                                                           Imeis = new[] {$"{carInfo.IMEI}-{carInfo.SecretKey}"}
                                                                       });

            var result = new AOResult(nameof(AddSystemAsync))
            {
                TrackingResult = false
            };
            // The response body is not inspected, so any request that finishes without an
            // exception caught by RequestAsync counts as success.
            if (!response.IsSuccess)
            {
                result.SetFailure();

                return result;
            }

            result.SetSuccess();

            return result;
        }

        public async Task<AOResult<string>> GetTrackingSystemIdAsync(CarInfo carInfo)
        {
            // Lists every system on the account, and the match is done on the client.
            var systemInfoArrya = await RequestAsync<SystemInfo[]>(ERequestType.Get, "systems", null);

            var result = new AOResult<string>(nameof(GetTrackingSystemIdAsync))
            {
                TrackingResult = false
            };

            if (!systemInfoArrya.IsSuccess)
            {
                result.SetResult(false, systemInfoArrya.ErrorId, systemInfoArrya.Message, systemInfoArrya.Exception);

                return result;
            }

            // Picks the first system whose IMEI field contains the same IMEI-SecretKey pair that
            // AddSystemAsync sends. The Id is null when nothing matches, and that still counts as
            // success.
            var systemInfo = systemInfoArrya.Result.FirstOrDefault(x => x.IMEI.Contains($"{carInfo.IMEI}-{carInfo.SecretKey}"));

            result.SetSuccess(systemInfo?.Id);

            return result;
        }

        public async Task<AOResult<DateTime[]>> GetActiveTrackingDaysAsync(string trackSystemId)
        {
            ValidateTrackSystemId(trackSystemId);

            // Asks for the past year up to now, expressed in hour numbers. For example, a Unix
            // time of 7200 seconds becomes hour 2.
            var now = DateTime.Now;

            // rand puts a new random number into each request, so no two query strings are the
            // same.
            var requestParams = new Dictionary<string, string>
                                {
                                    {"from", (now.AddYears(-1).ToUnixTimeStamp()/SECONDS_IN_HOUR).ToString()},
                                    {"rand", new Random().Next().ToString()},
                                    {"to", (now.ToUnixTimeStamp()/SECONDS_IN_HOUR).ToString()}
                                };

            var response = await RequestAsync<GetActiveDaysResponse>(ERequestType.Get,
                                                                        string.Join("/", "geos", trackSystemId, "hours"),
                                                                        requestParams);

            var result = new AOResult<DateTime[]>(nameof(GetActiveTrackingDaysAsync))
            {
                TrackingResult = false
            };

            if (!response.IsSuccess)
            {
                result.SetResult(false, response.ErrorId, response.Message, response.Exception);

                return result;
            }

            // Each active hour number is turned back into seconds and then into a DateTime, and
            // the values are grouped by calendar date so each day appears once. For example, hours
            // 10 and 11 of the same date give one entry.
            var days = response.Result.Hours
                                .Select(x => ((int)(x * SECONDS_IN_HOUR)).ToDateTime())
                                .GroupBy(d => d.Date)
                                .Select(g => g.Key)
                                .ToArray();

            result.SetSuccess(days);

            return result;
        }

        public async Task<AOResult<RawTracksInfo>> GetTrakAsync(string trackSystemId, DateTime day)
        {
            ValidateTrackSystemId(trackSystemId);

            // The range runs from the start of the given date to the start of the next date, in
            // hour numbers, so the time of day in the argument is ignored.
            var requestParams = new Dictionary<string, string>
            {
                {"from", (new DateTime(day.Year, day.Month, day.Day).ToUnixTimeStamp()/SECONDS_IN_HOUR).ToString()},
                {"to", (new DateTime(day.Year, day.Month, day.Day).AddDays(1).ToUnixTimeStamp()/SECONDS_IN_HOUR).ToString()}
            };

            var response = await RequestAsync<TrakResponsePoint[]>(ERequestType.Get,
                                                                    string.Join("/", "geos", trackSystemId),
                                                                    requestParams);

            var result = new AOResult<RawTracksInfo>(nameof(GetTrakAsync));
            if (!response.IsSuccess)
            {
                result.SetResult(false, response.ErrorId, response.Message, response.Exception);

                return result;
            }

            // Points are split into tracks first, and the loop below then cleans each track in
            // place.
            var rawTracks = BuildldRawTracks(response.Result);

            // Parking and stopping nodes found while scanning the tracks, handed to the filter
            // methods.
            var parkingNodes = new List<LinkedListNode<MapPointModel>>();
            var stoppingNodes = new List<LinkedListNode<MapPointModel>>();

            // i is advanced only at the end of a kept track. Removing a track shifts the next one
            // into index i, so continuing without an increment processes that next track.
            for (var i = 0; i < rawTracks.Count;)
            {
                var track = rawTracks[i];

                // важно - если трек содержит только одну точку, то он будет оихбочнен как не расставленный трек и в нем не будет точки начала и окончания
                if (track.Count == 1)
                {
                    rawTracks.Remove(track);
                    continue;
                }

                // Scans every node except the last one, so the type of the last point is never
                // checked here.
                var node = track.First;
                while (node != null && node.Next != null)
                {
                    switch (node.Value.PointType)
                    {
                        case EMapPointType.Parking:
                            // Merges the parking points that follow into this node, which takes
                            // the span up to the next point of another type as its Duration.
                            RemoveAllEqualTypePoints(track, node, EMapPointType.Parking);

                            if (track.Count == 1) // после удаления дублированных точек у трека осталась только одна точка
                            {
                                rawTracks.Remove(track);
                                continue;
                            }

                            parkingNodes.Add(node);

                            break;

                        case EMapPointType.Stopping:
                            RemoveAllEqualTypePoints(track, node, EMapPointType.Stopping);

                            if (track.Count == 1)
                            {
                                rawTracks.Remove(track);
                                continue;
                            }

                            stoppingNodes.Add(node);

                            break;
                    }

                    node = node.Next;
                }

                // A track cut down to one point inside the scan has already been removed from
                // rawTracks, so the index stays where it is.
                if (track.Count == 1)
                    continue;

                // Parking filtering runs before stopping filtering because it can merge stopping
                // points that come just before parking points and take them out of stoppingNodes.
                FilterParkingNodes(track, parkingNodes, stoppingNodes);

                FilterStoppingNodes(track, stoppingNodes);

                if (track.Count == 1)
                {
                    rawTracks.Remove(track);
                    continue;
                }

                // When the second point is a marker and a third point follows, the first point is
                // dropped and the marker becomes the start; the track keeps at least two points.
                var firstNode = track.First;
                if (track.Count > 2 && firstNode.Next.Value.PointType != EMapPointType.Track)
                {
                    firstNode = firstNode.Next;
                    track.RemoveFirst();
                }

                // The same rule applies at the end: a marker just before the last point becomes
                // the finish, and the last point is dropped.
                var lastNode = track.Last;
                if (track.Count > 2 && lastNode.Previous.Value.PointType != EMapPointType.Track)
                {
                    lastNode = lastNode.Previous;
                    track.RemoveLast();
                }

                // Start and Finish overwrite whatever type the end points had, including parking
                // or stopping.
                firstNode.Value.PointType = EMapPointType.Start;
                lastNode.Value.PointType = EMapPointType.Finish;

                i++; //нужно не учитывать один элемент дважды - ведь кол-во часителей изменилось + i>= поэтому шаг нужен здесь а не в for
            }

            // With no tracks left, the call still succeeds and carries only a parking point. That
            // point is built from the last point in server order, or it is null when the server
            // returned no points.
            if (rawTracks.Any())
            {
                result.SetSuccess(new RawTracksInfo
                {
                    Tracks = rawTracks.Select(x => x.ToArray()).ToList()
                });
            }
            else
                result.SetSuccess(new RawTracksInfo {ParkingPoint = response.Result.Any() ? BuildlMapPointModel(response.Result.Last()) : null});

            return result;
        }

        private void ValidateTrackSystemId(string trackSystemId)
        {
            if (string.IsNullOrWhiteSpace(trackSystemId))
                throw new ArgumentException(nameof(trackSystemId));
        }

        private IDictionary<string, string> GetHeadersForAutorization()
        {
            // The header name is the enum name Authorization, and the value is built even while
            // _token is still null.
            return new Dictionary<string, string> {{HttpRequestHeader.Authorization.ToString(), $"Bearer {_token}"}};
        }

        private async Task<AOResult<T>> RequestAsync<T>( ERequestType requestType,
                                                         string resource,
                                                         object requestBody,
                                                         bool needAuthorization = true,
                                                         [CallerMemberName] string callMethodName = null,
                                                         string logData = null,
                                                         params HttpStatusCode[] statusCodesForIgnore)
        {
            AOResult<T> result = new AOResult<T>(nameof(RequestAsync));

            // Fails fast instead of sending an unauthenticated request. Only registration and
            // authorization pass needAuthorization as false.
            if (needAuthorization && string.IsNullOrWhiteSpace(_token))
                throw new InvalidOperationException("This operation can't be executed before authorization");

            // The authorization header is attached to every request, including the ones made
            // before a token exists.
            var headers = GetHeadersForAutorization();

            var rezult = default(T);
            // Only the four exception types below are caught, and any other exception propagates
            // to the caller.
            try
            {
                // requestBody goes to every verb, including GET. For the GET calls in this class
                // it is either null or the dictionary of query parameters.
                switch (requestType)
                {
                    case ERequestType.Post:
                        rezult = await _restService.PostAsync<T>(resource, requestBody,headers, statusCodesForIgnore);
                        break;
                    case ERequestType.Get:
                        rezult = await _restService.GetAsync<T>(resource, requestBody,headers, statusCodesForIgnore);
                        break;
                    case ERequestType.Put:
                        rezult = await _restService.PutAsync<T>(resource, requestBody,headers, statusCodesForIgnore);
                        break;
                    case ERequestType.Delete:
                        rezult = await _restService.DeleteAsync<T>(resource, requestBody,headers, statusCodesForIgnore);
                        break;
                    default:
                        throw new InvalidOperationException("Wrong request type");
                }

                // Success here only means that the REST call returned without a caught exception.
                // The parsed body may still describe a server-side error, which the callers check
                // themselves.
                result.SetSuccess(rezult);
            }
            catch (WebException err)
            {
                ErrorsTracker.TrackError(err, "WebException occured");
                // The error id joins the caller's member name with the exception type, for example
                // GetTrakAsync_WebException.
                result.SetError($"{callMethodName}_WebException", err.Message, err);
            }
            catch (HttpRequestException err)
            {
                ErrorsTracker.TrackError(err, "HttpRequestException occured - problems with http request (code 4XX or 5XX)");
                result.SetError($"{callMethodName}_HttpRequestException", err.Message, err);
            }
            catch (InvalidDataException err)
            {
                // Parse failures are logged with the logData prefix and then rethrown as a new
                // InvalidDataException. Unlike the other failures, they reach the caller as an
                // exception, and the result set here is never returned.
                ErrorsTracker.TrackError(err, $"{(logData == null ? "" : $"{logData}, ")}{err.Message}");
                result.SetError($"{callMethodName}_InvalidDataException", $"{(logData == null ? "" : $"{logData}, ")}{err.Message}", err);

                throw new InvalidDataException($"fail parsing JSON{(logData == null ? "" : $", {logData}")}", err);
            }
            catch (TaskCanceledException err)
            {
                // Cancellations, including HttpClient timeouts that surface as
                // TaskCanceledException, become failed results.
                ErrorsTracker.TrackError(err, "TaskCanceledException occured");
                result.SetError($"{callMethodName}_TaskCanceledException", err.Message, err);
            }
            

            return result;
        }

        /// <summary>
        /// Maps the device's fsource code to a marker type: 1 and 4 mean stopping; 2, 3 and 7 mean
        /// parking; 0 and any other value mean a plain track point.
        /// </summary>
        private EMapPointType SpotPointType(byte fsource)
        {
            switch (fsource)
            {
                case 1: //Зажигание включено
                case 4: //Данные с сенсора удара
                    return EMapPointType.Stopping;

                case 2:
                case 3:
                case 7: //Зажигание выключено
                    return EMapPointType.Parking;

                case 0: //Данные телеметрии
                default:
                    return EMapPointType.Track;
            }
        }

        /// <summary>
        /// Deletes the run of nodes after node that share the given type and keeps node as the
        /// first point of the run. Duration ends as the time from node to the first following point
        /// of another type, or to the last removed point if the run reaches the end. For example,
        /// parking at 10:00, 10:05 and 10:20 followed by a track point at 10:30 leaves one parking
        /// point with a Duration of 30 minutes.
        /// </summary>
        private void RemoveAllEqualTypePoints(LinkedList<MapPointModel> track, LinkedListNode<MapPointModel> node, EMapPointType type)
        {
            while (node.Next != null && node.Next.Value.PointType == type)
            {
                node.Value.Duration = node.Next.Value.Time - node.Value.Time;

                track.Remove(node.Next);
            }

            if (node.Next != null)
                node.Value.Duration = node.Next.Value.Time - node.Value.Time;
        }

        /// <summary>
        /// Vout is stored as main power and Vin as spare power, and Dt goes through the same
        /// ToDateTime conversion used for the active hours.
        /// </summary>
        private MapPointModel BuildlMapPointModel(TrakResponsePoint point) =>
            new MapPointModel
            {
                PointType = SpotPointType(point.FSource),
                Satellites = point.Sats,
                Time = point.Dt.ToDateTime(),
                Position = new Position(point.Latitude, point.Longitude),
                Speed = point.Speed,

                MainPower = point.Vout,
                SparePower = point.Vin,

                Fuel = point.Fuel
            };

        /// <summary>
        /// Takes points from the front of a time-ordered linked list and moves them into the
        /// current track until two neighbouring telemetry points are an hour or more apart; the
        /// later point then starts the next track. A gap next to a parking or stopping marker never
        /// splits a track. For example, track points at 08:00, 08:10 and 09:30 give the tracks
        /// [08:00, 08:10] and [09:30].
        /// </summary>
        private IList<LinkedList<MapPointModel>> BuildldRawTracks(TrakResponsePoint[] serverResult)
        {
            // Sorting by time is what lets gaps be measured between neighbours.
            var mapPoints = serverResult.Select(x => BuildlMapPointModel(x))
                                        .OrderBy(x => x.Time);         

            var sourceQueue = new LinkedList<MapPointModel>(mapPoints);
            var rawTracks = new List<LinkedList<MapPointModel>>();

            while (sourceQueue.Count > 0)
            {
                var node = sourceQueue.First;
                var newTrack = new LinkedList<MapPointModel>();

                while (node.Next != null)
                {
                    if (node.Next.Value.Time - node.Value.Time >= ONE_HOUR && node.Next.Value.PointType == EMapPointType.Track && node.Value.PointType == EMapPointType.Track)
                        break;

                    newTrack.AddLast(node.Value);

                    node = node.Next;
                    sourceQueue.Remove(node.Previous); //важно - чтобы брать первый элемент LinkedList индексом - каждый раз нужно при удалении возвращать node.Previous
                }

                // The point where the loop stopped, either a split point or the final point,
                // closes the current track, so every track has at least one point.
                newTrack.AddLast(node.Value);
                sourceQueue.Remove(node);

                rawTracks.Add(newTrack);
            }
             
            return rawTracks;
        }

        /// <summary>
        /// For each parking node, when exactly one point separates it from the next collected
        /// parking node, that point and the next parking node are removed, and the first node's
        /// Duration is stretched to the second node's time. A stopping point just before a parking
        /// node is then merged into it. For example, a stop at 10:00 with Duration 2 minutes
        /// followed by parking at 10:02 with Duration 30 minutes gives parking at 10:00 with
        /// Duration 32 minutes. If the stop has no Duration, the parking node keeps its own
        /// Duration.
        /// </summary>
        private void FilterParkingNodes(LinkedList<MapPointModel> track, IList<LinkedListNode<MapPointModel>> parkingNodes, IList<LinkedListNode<MapPointModel>> stoppingNodes)
        {
            for (var i = 0; i < parkingNodes.Count; i++)
            {
                var node = parkingNodes[i];
                var nextNode = parkingNodes.ElementAtOrDefault(i + 1);

                if (node.Next == nextNode?.Previous && node.Next != null)
                {
                    node.Value.Duration = nextNode.Value.Time - node.Value.Time;

                    track.Remove(node.Next);
                    track.Remove(nextNode);
                    parkingNodes.Remove(nextNode);
                }

                if (node.Previous?.Value.PointType == EMapPointType.Stopping)
                {
                    var prevNode = node.Previous;

                    node.Value.Time = prevNode.Value.Time;
                    if (prevNode.Value.Duration.HasValue)
                        node.Value.Duration = prevNode.Value.Duration + node.Value.Duration;

                    track.Remove(prevNode);
                    stoppingNodes.Remove(prevNode);
                }
            }
        }

        /// <summary>
        /// Drops a stopping node when the following point comes within three seconds or is a
        /// parking point. Nodes already removed from their list have a null Next, so they are
        /// skipped.
        /// </summary>
        private void FilterStoppingNodes(LinkedList<MapPointModel> track, IList<LinkedListNode<MapPointModel>> stoppingNodes)
        {
            foreach (var node in stoppingNodes)
            {
                if (node.Next != null)
                {
                    var cuttentPoint = node.Value;
                    var nextPoint = node.Next.Value;

                    // For example, a stop at 10:00:00 followed by a point at 10:00:03 is removed,
                    // while one followed at 10:00:04 stays unless that next point is parking.
                    if (nextPoint.Time - cuttentPoint.Time <= THREE_SECONDS || nextPoint.PointType == EMapPointType.Parking)
                        track.Remove(node);
                }
            }
        }

    }
}
