/*
 * Shows the car's live position and, on demand, one day's recorded tracks on a map. Property
 * changes from the system manager feed CarPosition, LastUpdate and MapRegion, which all do nothing
 * while the view is not active. OnNavigatingTo and OnNavigatedFrom switch that active flag. A
 * TrackDaySelectedEvent loads a day's tracks into MapTrack objects, UpdateTrack draws them, and
 * the MapRegion setter redraws direction arrows for each new region. The track toggle swaps
 * between the track view and the single car-position pin. Destroy drops the two aggregator
 * subscriptions taken in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows.Input;
using Acr.UserDialogs;
using MagnuM.Enums;
using MagnuM.Events;
using MagnuM.Extensions.Weak;
using MagnuM.Helpers;
using MagnuM.Models;
using MagnuM.ProjConstants;
using MagnuM.Resources.Strings;
using MagnuM.Services.SystemManager;
using MagnuM.Services.SystemModelSwitch;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using TK.CustomMap;
using TK.CustomMap.Overlays;
using Xamarin.Forms;
using System.Threading.Tasks;
using MagnuM.Extensions;

namespace MagnuM.ViewModels
{
    public sealed class MapViewModel : BaseViewModel, INavigationAware, IDestructible
    {
        private const string CAR_PARAMETERS_FORMAT = "{0}: {1}";

        /// <summary>
        /// Positions equal to this value are treated like the default position and rejected by
        /// IsPositionCorrect.
        /// </summary>
        private static readonly Position IGNORED_POSITION = new Position(-4.0203, 4.0203);
        /// <summary>
        /// Callout titles per point type, looked up in OnPinSelectedCommand, so every point type
        /// that can get a pin needs an entry here.
        /// </summary>
        private static readonly IDictionary<EMapPointType, string> POINT_NAMES =
            new Dictionary<EMapPointType, string>
            {
                [EMapPointType.Start] = MagnuM.Resources.Strings.General.Start,
                [EMapPointType.Stopping] = MagnuM.Resources.Strings.General.Stopping,
                [EMapPointType.Parking] = MagnuM.Resources.Strings.General.Parking,
                [EMapPointType.Finish] = MagnuM.Resources.Strings.General.End
            };

        private readonly INavigationService _navigationService;
        private readonly ISystemManager _systemManager;
        private readonly ISystemModelSwitchService _systemModelSwitchService;
        private readonly IUserDialogs _userDialogsService;
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// Starts centred on the default position with the default size until navigation or a
        /// position update sets a real region.
        /// </summary>
        private MapSpan _mapRegion = new MapSpan(new Position(), AppConstants.DEFAULT_MAP_REGION_SIZE, AppConstants.DEFAULT_MAP_REGION_SIZE);
        private ObservableCollection<TKCustomMapPin> _pins = new ObservableCollection<TKCustomMapPin>();

        /// <summary>
        /// Set by OnNavigatingTo and cleared by OnNavigatedFrom; the MapRegion, CarPosition and
        /// LastUpdate setters ignore assignments while it is false.
        /// </summary>
        private bool _isMapViewActive;
        /// <summary>
        /// Tracks of the last loaded day, or null when that day had only a parking point.
        /// </summary>
        private ICollection<MapTrack> _mapTracks;
        /// <summary>
        /// Kept so the previous car pin can be removed before a new one is added.
        /// </summary>
        private TrackPin _carPositionPin;
        /// <summary>
        /// Parking pin of a day without tracks, reused when the track view is switched on again.
        /// </summary>
        private TKCustomMapPin _emptyTrackPin;
        /// <summary>
        /// Once set, OnNavigatingTo no longer activates the view.
        /// </summary>
        private bool _logoutPerformed;

        public MapViewModel(ISystemModelSwitchService systemModelSwitchService, INavigationService navigationService,
            ISystemManager systemManager, IUserDialogs userDialogsService, IEventAggregator eventAggregator)
        {
            _navigationService = navigationService;
            _systemManager = systemManager;
            _systemModelSwitchService = systemModelSwitchService;
            _userDialogsService = userDialogsService;
            _eventAggregator = eventAggregator;

            // Rejected positions are dropped. While no track is shown the map follows the car and
            // keeps the current zoom.
            _systemManager.WeakSubscribeToExtProperty<Position>(nameof(_systemManager.CarPosition), prop =>
            {
                if (!IsPositionCorrect(prop))
                    return;

                CarPosition = prop;
                if (!IsShowTrackOnMap)
                    MapRegion = new MapSpan(prop, MapRegion.LatitudeDegrees, MapRegion.LongitudeDegrees);
            }, true);
            // An update time is only taken once a car position is known.
            _systemManager.WeakSubscribeToExtProperty<DateTime>(nameof(_systemManager.LastUpdateCarPosition), prop =>
            {
                if (prop == default || CarPosition == default)
                    return;

                LastUpdate = prop;
            }, true);

            // Both subscriptions are released in Destroy.
            _eventAggregator.GetEvent<TrackDaySelectedEvent>().Subscribe(OnTrackDaySelectedEvent);
            _eventAggregator.GetEvent<LogoutPerformedEvent>().Subscribe(OnLogoutPerformedEvent);
        }

        #region -- Public properties --

        public MapSpan MapRegion
        {
            get => _mapRegion;
            set
            {
                // Also blocks region changes that arrive before the view is active or after it is
                // left.
                if (!_isMapViewActive)
                    return;

                // The track button stays disabled while arrow pins are rebuilt.
                IsTrackButtonDisabled = true;

                // Arrows are only recalculated for a real region change while tracks are loaded
                // and shown; every other case re-enables the button at once.
                if (!SetProperty(ref _mapRegion, value) || _mapTracks == null || !IsShowTrackOnMap)
                {
                    IsTrackButtonDisabled = false;
                    return;
                }

                // UpdateTrack adds all track pins first, so any pins past their count are arrows
                // from the previous region.
                IList<TrackPin> currentPins = _mapTracks
                    .SelectMany(track => track.TrackPins)
                    .ToList();
                // Example: 3 track pins and 5 pins on the map; index 3 is removed twice, leaving
                // only the 3 track pins.
                while (currentPins.Count < Pins.Count)
                    Pins.Remove(Pins[currentPins.Count]);

                // Adds the arrow pins that AddArrowsOnTracks returns for each track's polyline in
                // the new region.
                foreach (MapTrack mapTrack in _mapTracks)
                {
                    var arrowsPins = mapTrack.Polyline.AddArrowsOnTracks(value);
                    foreach (TKCustomMapPin arrowPin in arrowsPins)
                        Pins.Add(arrowPin);
                }

                // Set back only on this path after the arrows are added, or on the early return
                // above.
                IsTrackButtonDisabled = false;
            }
        }

        public Position CarPosition
        {
            get => _carPosition;
            set
            {
                // An unchanged position does not rebuild the car pin.
                if (!_isMapViewActive || !SetProperty(ref _carPosition, value))
                    return;

                TryUpdateCarPositionInfo(_carPosition, LastUpdate);
            }
        }

        /// <summary>
        /// A new update time rebuilds the car pin's subtitle through TryUpdateCarPositionInfo.
        /// </summary>
        public DateTime LastUpdate
        {
            get => _lastUpdate;
            set
            {
                if (!_isMapViewActive || !SetProperty(ref _lastUpdate, value))
                    return;

                TryUpdateCarPositionInfo(CarPosition, _lastUpdate);
            }
        }

        public int StripTabIndex
        {
            get => _StripTabIndex;
            set => SetProperty(ref _StripTabIndex, value);
        }

        public bool IsShowTrackOnMap
        {
            get => _IsShowTrackOnMap;
            set => SetProperty(ref _IsShowTrackOnMap, value);
        }

        public bool IsCalendarVisible
        {
            get => _IsCalendarVisible;
            set => SetProperty(ref _IsCalendarVisible, value);
        }

        public DateTime? SelectedDate
        {
            get => _selectedDate;
            set => SetProperty(ref _selectedDate, value);
        }

        public IEnumerable<TKPolyline> Tracks
        {
            get => _tracks;
            set => SetProperty(ref _tracks, value);
        }

        public ObservableCollection<TKCustomMapPin> Pins
        {
            get => _pins;
            set => _pins = value;
        }

        public ICommand ShowHideCalendar =>
            _ShowHideCalendar ?? (_ShowHideCalendar = SingleExecutionCommand.FromAsyncFunc(OnShowHideCalendarAsync));

        /// <summary>
        /// Whether the track button appears depends on the TrackBuilding feature of the current
        /// model system.
        /// </summary>
        public bool IsTrackButtonVisible =>
            _systemModelSwitchService.GetIsModelFeature(_systemManager.ModelSystem, EModelFeature.TrackBuilding);

        public bool IsTrackButtonDisabled
        {
            get => _isTrackButtonDisabled;
            set => SetProperty(ref _isTrackButtonDisabled, value);
        }

        #endregion

        #region -- Public commands --

        public ICommand TrackVisibleCommand => _TrackVisibleCommand ?? (_TrackVisibleCommand = new Command(OnTrackVisibleCommand));

        public Command<TKCustomMapPin> PinSelectedCommand =>
            _PinSelectedCommand ?? (_PinSelectedCommand = new Command<TKCustomMapPin>(OnPinSelectedCommand));

        #endregion

        /// <summary>
        /// Replaces the car pin with a new one; a default date shows "--" in the subtitle instead
        /// of a time.
        /// </summary>
        private void UpdateCarPositionInfo(Position p, DateTime date)
        {
            if (_carPositionPin != null)
                Pins.Remove(_carPositionPin);

            _carPositionPin = new TrackPin
            {
                Image = "map_pin",
                Position = p,
                Title = _systemManager.CarName,
                ShowCallout = true,
                Subtitle = General.LastUpdateTime + (date == default ? "--" : date.ToString(General.TimeFormat))
            };

            Pins.Add(_carPositionPin);
        }

        /// <summary>
        /// While tracks are shown the car pin is left off the map.
        /// </summary>
        private void TryUpdateCarPositionInfo(Position p, DateTime date)
        {
            if (IsShowTrackOnMap)
                return;

            UpdateCarPositionInfo(p, date);
        }

        private async Task OnShowHideCalendarAsync()
        {
            AOResult<DateTime[]> activeDaysR;
            // The loading dialog is disposed as soon as the active days have loaded.
            using (_userDialogsService.Loading(General.ExecutingOperation))
                activeDaysR = await _systemManager.LoadActiveTrackingDaysAsync();

            // A failed load returns without a message or popup.
            if (!activeDaysR.IsSuccess)
                return;

            // The popup gets the currently shown date, null before any day has loaded, and the
            // days that have tracks.
            var navigationParams = new NavigationParameters {{"currentDate", SelectedDate}, {"activeDays", activeDaysR.Result}};
            await _navigationService.PushPopupPageAsync("TrackCalendarPopupView", navigationParams);
        }

        /// <summary>
        /// Loads the chosen day and draws either its tracks or, if it has none, its parking point.
        /// </summary>
        private async void OnTrackDaySelectedEvent(DateTime selectedTrackDay)
        {
            // Choosing the day that is already shown reloads nothing.
            if (selectedTrackDay == SelectedDate)
                return;

            AOResult<RawTracksInfo> trackR;
            using (_userDialogsService.Loading(General.ExecutingOperation))
                trackR = await _systemManager.LoadTrackForDayAsync(selectedTrackDay);

            if (!trackR.IsSuccess)
            {
                // Waits for the view to appear before showing the error alert.
                await WaitViewAppearing();
                await _userDialogsService.AlertAsync(General.ServerUnavailableMessage, General.Error);
                return;
            }

            // Set before the branches, so SelectedDate.Value below is never null.
            SelectedDate = selectedTrackDay;
            // A day with no tracks but a parking point shows one pin, zoomed to a 0.01-degree
            // span, and a toast.
            if (trackR.Result.Tracks == null && trackR.Result.ParkingPoint != null)
            {
                _mapTracks = null;
                ClearMap();
                _emptyTrackPin = new TKCustomMapPin
                {
                    Position = trackR.Result.ParkingPoint.Position,
                    ShowCallout = true,
                    IsDraggable = false,
                    Image = "map_pin",
                    Title = _systemManager.CarName,
                    Subtitle = SelectedDate.Value.ToString(General.TimeFormat)
                };
                Pins.Add(_emptyTrackPin);
                // Takes effect only while the view is active, because the MapRegion setter ignores
                // other assignments.
                MapRegion = new MapSpan(trackR.Result.ParkingPoint.Position, 0.01, 0.01);
                _userDialogsService.Toast(General.TrackIsAbsentMessage);
                return;
            }

            // With neither tracks nor a parking point, the list stays empty and the map is cleared
            // by UpdateTrack.
            var mapTracks = new List<MapTrack>();
            foreach (MapPointModel[] track in trackR.Result.Tracks ?? new List<MapPointModel[]>())
            {
                // The line is 8 wide on iOS and 12 on other platforms.
                var polyLine = new TKPolyline
                {
                    LineCoordinates = track.Select(x => x.Position).ToList(),
                    Color = StyleManager.GetAppResource<Color>("darktwo"),
                    LineWidth = Device.RuntimePlatform == Device.iOS ? 8 : 12
                };

                ICollection<TrackPin> trackPins = new LinkedList<TrackPin>();
                foreach (MapPointModel point in track)
                {
                    // Track points only shape the polyline and get no pin.
                    if (point.PointType == EMapPointType.Track)
                        continue;

                    // The anchor centres the pin image on the point.
                    var trackPin = new TrackPin
                    {
                        Point = point,
                        Position = point.Position,
                        ShowCallout = false,
                        IsDraggable = false,
                        Anchor = new Point(0.5, 0.5)
                    };
                    // Point types not listed here keep no image.
                    switch (point.PointType)
                    {
                        case EMapPointType.Start:
                            trackPin.Image = "map_pin_start";
                            break;
                        case EMapPointType.Finish:
                            trackPin.Image = "map_pin_finish";
                            break;
                        case EMapPointType.Stopping:
                            trackPin.Image = "ic_map_circle_yellow";
                            break;
                        case EMapPointType.Parking:
                            trackPin.Image = "ic_map_circle_blue";
                            break;
                    }

                    trackPins.Add(trackPin);
                }

                // Each track keeps its polyline together with its pins for redrawing and arrow
                // rebuilding.
                mapTracks.Add(new MapTrack(polyLine, trackPins));
            }

            _mapTracks = mapTracks;
            // Tracks are drawn whether or not the track view is on.
            UpdateTrack(_mapTracks);
            // Puts the car pin back when the track view is off, since UpdateTrack cleared every
            // pin.
            TryUpdateCarPositionInfo(CarPosition, LastUpdate);
        }

        /// <summary>
        /// Only marks the logout; the view stays as it is until the next navigation.
        /// </summary>
        private void OnLogoutPerformedEvent()
        {
            _logoutPerformed = true;
        }

        /// <summary>
        /// Shows an alert with the selected point's details; pins that are not TrackPin, or have no
        /// point, such as the car pin, are ignored.
        /// </summary>
        private void OnPinSelectedCommand(TKCustomMapPin pin)
        {
            if (pin == null)
                return;
            if (!(pin is TrackPin trackPin))
                return;
            MapPointModel point = trackPin.Point;
            if (point == null)
                return;

            var info = new StringBuilder();

            string mainLine = null;
            // Points without a duration, and start and finish points, show a single time line.
            if (!point.Duration.HasValue || point.PointType == EMapPointType.Start ||
                point.PointType == EMapPointType.Finish)
            {
                AddBlock(info, General.Time, point.Time.ToString(General.TimeFormat));
            }
            else
            {
                // Example: 1 h 5 min 3 s gives TotalHours 1.08, so 1, 5 and 3 go into the hours
                // format; 4 min 10 s uses the minutes format; 45 s gives "45 " plus the seconds
                // label.
                TimeSpan duration = point.Duration.Value;
                if (duration.TotalHours >= 1)
                    mainLine = string.Format(General.HoursMinutesSecondsFormat, (int)duration.TotalHours, duration.Minutes,
                        duration.Seconds);
                else if (duration.Minutes > 0)
                    mainLine = string.Format(General.MinutesSecondsFormat, duration.Minutes, duration.Seconds);
                else mainLine = duration.Seconds + " " + General.Seconds;

                // Start is the point time and End is that time plus the duration.
                AddBlock(info, General.Start, point.Time.ToString(General.TimeFormat));
                AddBlock(info, General.End, (point.Time + duration).ToString(General.TimeFormat));
            }

            AddBlock(info, General.OnboardVoltage, string.Format(General.VoltsStringFormat, point.MainPower));
            AddBlock(info, General.BackupVoltage, string.Format(General.VoltsStringFormat, point.SparePower));
            AddBlock(info, General.Satellites, point.Satellites.ToString());
            AddBlock(info, General.Fuel, string.Format(General.DefaultStringFormat, point.Fuel) + General.Liters);

            // A point type missing from POINT_NAMES makes this indexer throw KeyNotFoundException.
            string title = POINT_NAMES[point.PointType];
            if (mainLine != null)
                title += " " + mainLine;
            // The duration, when present, is appended to the point's name in the alert title.
            _userDialogsService.Alert(info.ToString(), title);
        }

        private void AddBlock(StringBuilder builder, string title, string val)
        {
            builder.AppendLine(string.Format(CAR_PARAMETERS_FORMAT, title, val));
        }

        /// <summary>
        /// Toggles between showing the loaded track and showing only the car pin.
        /// </summary>
        private void OnTrackVisibleCommand()
        {
            // Re-enabled by the MapRegion setter whenever a region is assigned below.
            IsTrackButtonDisabled = true;

            IsShowTrackOnMap = !IsShowTrackOnMap;
            // Hiding the track clears the map and, if the car position is known, centres on the
            // car at the default size.
            if (!IsShowTrackOnMap)
            {
                ClearMap();
                if (CarPosition != default)
                    MapRegion = new MapSpan(CarPosition, AppConstants.DEFAULT_MAP_REGION_SIZE, AppConstants.DEFAULT_MAP_REGION_SIZE);
            }
            else if (_mapTracks != null)
            {
                // Showing redraws the loaded tracks, or the parking pin of a day without tracks.
                UpdateTrack(_mapTracks);
            }
            else if (_emptyTrackPin != null)
            {
                ClearMap();
                Pins.Add(_emptyTrackPin);
                MapRegion = new MapSpan(_emptyTrackPin.Position, 0.01, 0.01);
            }

            // Adds the car pin only when the track view ended up off.
            TryUpdateCarPositionInfo(CarPosition, LastUpdate);
        }

        /// <summary>
        /// Clears the map, adds every track's pins in order and then publishes the polylines; this
        /// order lets the MapRegion setter tell arrow pins from track pins.
        /// </summary>
        private void UpdateTrack(ICollection<MapTrack> mapTracks)
        {
            ClearMap();

            ICollection<TKPolyline> tracks = new List<TKPolyline>(mapTracks.Count);
            foreach (MapTrack track in mapTracks)
            {
                tracks.Add(track.Polyline);
                foreach (TrackPin trackPin in track.TrackPins)
                    Pins.Add(trackPin);
            }

            Tracks = tracks;
        }

        /// <summary>
        /// Removes every pin, including the car pin and any arrows.
        /// </summary>
        private void ClearMap()
        {
            Tracks = null;
            Pins.Clear();
        }

        /// <summary>
        /// Rejects the default position and IGNORED_POSITION.
        /// </summary>
        private bool IsPositionCorrect(Position position) =>
            position != default && position != IGNORED_POSITION;

        #region -- INavigationAware implementation --

        /// <summary>
        /// Activates the view and restores the car pin and the map region.
        /// </summary>
        public void OnNavigatingTo(NavigationParameters parameters)
        {
            // After a logout the view is never activated, so later position updates are ignored.
            if (_logoutPerformed)
                return;

            // Must come first: the setters below do nothing while the view is inactive.
            _isMapViewActive = true;

            Position carPos = _systemManager.CarPosition;
            // Without a usable car position only a toast appears, and the region is not set.
            if (!IsPositionCorrect(carPos))
            {
                _userDialogsService.Toast(General.UnableToFindCarMessage);
                return;
            }

            // The default LastUpdate at this point gives the car pin a "--" subtitle until the
            // next line sets a real time.
            CarPosition = carPos;

            DateTime lastUpdatePos = _systemManager.LastUpdateCarPosition;
            if (lastUpdatePos != default)
                LastUpdate = lastUpdatePos;

            // Reuses the region stored when the view was last left, else centres on the car at the
            // default size.
            MapRegion = _systemManager.MapRegion == null
                ? new MapSpan(CarPosition, AppConstants.DEFAULT_MAP_REGION_SIZE, AppConstants.DEFAULT_MAP_REGION_SIZE)
                : _systemManager.MapRegion;
        }

        /// <summary>
        /// Deactivates the view and stores the region for the next visit.
        /// </summary>
        public void OnNavigatedFrom(NavigationParameters parameters)
        {
            _isMapViewActive = false;

            // The region is stored only if it came from a real car position or a shown track.
            if (IsPositionCorrect(CarPosition) || IsShowTrackOnMap)
                _systemManager.MapRegion = MapRegion;
        }

        public void OnNavigatedTo(NavigationParameters parameters)
        {
        }

        /// <summary>
        /// Drops the two event subscriptions taken in the constructor.
        /// </summary>
        public void Destroy()
        {
            _eventAggregator.GetEvent<TrackDaySelectedEvent>().Unsubscribe(OnTrackDaySelectedEvent);
            _eventAggregator.GetEvent<LogoutPerformedEvent>().Unsubscribe(OnLogoutPerformedEvent);
        }

        #endregion


        #region Private variable

        private bool _IsShowTrackOnMap;
        private ICommand _TrackVisibleCommand;

        private int _StripTabIndex;
        private bool _IsCalendarVisible;
        private ICommand _ShowHideCalendar;
        private Command<TKCustomMapPin> _PinSelectedCommand;
        private Position _carPosition;
        private bool _isTrackButtonDisabled;
        private IEnumerable<TKPolyline> _tracks;
        private DateTime? _selectedDate;
        private DateTime _lastUpdate;

        #endregion
    }
}
