/*
 * Keeps the user's list of car systems and a few app settings, all held by the storage service,
 * and syncs car changes with a GPS tracking service. Adding or editing a car first makes sure the
 * device is registered and authorized with the tracking service, then sends the car there. The
 * local list is changed and storage saved only when that succeeds, so a failed send leaves the
 * list untouched. CarsInternal is the storage service's own list, so every change made through it
 * edits the stored data directly. The setting properties write to AppSettings without calling
 * Save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MagnuM.Enums;
using MagnuM.Services.DeviceInfo;
using MagnuM.Services.LocalStorage;
using MagnuM.Services.Tracking;
using MagnuM.Helpers;
using MagnuM.Objects;

namespace MagnuM.Services.SystemSetup
{
    public sealed class CarSystemsSetupsService : ICarSystemsSetupsService
    {
        private readonly IStorageService _storageService;
        private readonly IGpsTrackingService _gpsTrackingService;
        private readonly IDeviceInfoProviderService _deviceInfoProviderService;

        public CarSystemsSetupsService(IStorageService storageService,
            IGpsTrackingService gpsTrackingService,
            IDeviceInfoProviderService deviceInfoProviderService)
        {
            _storageService = storageService;
            _gpsTrackingService = gpsTrackingService;
            _deviceInfoProviderService = deviceInfoProviderService;
        }

        public bool IsAnySystemAdded => CarsInternal.Any();

        public IEnumerable<CarInfo> Cars => CarsInternal;

        public CarInfo LastCar => CarsInternal.LastOrDefault();

        /// <summary>
        /// Prefers the car whose GUID matches the one saved in AppSettings and falls back to the
        /// last car when none matches; returns null when the list is empty.
        /// </summary>
        public CarInfo DefaultCarForConnect
        {
            get
            {
                if (!IsAnySystemAdded)
                {
                    return null;
                }

                CarInfo car = CarsInternal.FirstOrDefault(x => x.GUID == _storageService.AppSettings.SavedCarGUID);

                if (car == null)
                {
                    car = CarsInternal.Last();
                }

                return car;
            }
        }

        public bool IsIntroShowed
        {
            get => _storageService.AppSettings.IsIntroShowed;
            set => _storageService.AppSettings.IsIntroShowed = value;
        }

        public string PinCode
        {
            get => _storageService.AppSettings.PinCode;
            set => _storageService.AppSettings.PinCode = value;
        }

        private CarInfo _CurrentCar;
        /// <summary>
        /// Held only in this instance and never written to storage; UpdateCurrentCar is the call
        /// that puts a changed car back into the stored list.
        /// </summary>
        public CarInfo CurrentCar
        {
            get => _CurrentCar;
            set
            {
                _CurrentCar = value;
            }

        }

        public string AddChanel1Name
        {
            get => _storageService.AppSettings.AddChanel1Name;
            set => _storageService.AppSettings.AddChanel1Name = value;
        }
        
        public string AddChanel2Name
        {
            get => _storageService.AppSettings.AddChanel2Name;
            set => _storageService.AppSettings.AddChanel2Name = value;
        }

        public string AddChanel3Name
        {
            get => _storageService.AppSettings.AddChanel3Name;
            set => _storageService.AppSettings.AddChanel3Name = value;
        }

        /// <summary>
        /// Registers the platform device id only on a call made while no DeviceId is stored, then
        /// authorizes with the stored id. A failed registration returns a NetError result and skips
        /// authorization.
        /// </summary>
        public async Task<AOResult<ETrackServiceAuthResult>> TrackingServiceAuthorizeAsync()
        {
            if (string.IsNullOrEmpty(_storageService.AppSettings.DeviceId))
            {
                AOResult result = await _gpsTrackingService.RegisterDeviceAsync(_deviceInfoProviderService.DeviceId);

                if (!result.IsSuccess)
                {
                    var failResult = new AOResult<ETrackServiceAuthResult> { TrackingResult = false };
                    failResult.SetResult(ETrackServiceAuthResult.NetError);
                    return failResult;
                }

                // Stored only after registration succeeds, so a failed attempt is retried on the
                // next call; this method does not call Save itself.
                _storageService.AppSettings.DeviceId = _deviceInfoProviderService.DeviceId;
            }

            return await _gpsTrackingService.AuthorizeAsync(_storageService.AppSettings.DeviceId);
        }

        public async Task<ECarChangesResult> AddSystemAsync(CarInfo carInfo)
        {
            ECarChangesResult sendResult = await SendSystemToTrackingServer(carInfo);

            if (sendResult != ECarChangesResult.Success)
            {
                return sendResult;
            }

            CarsInternal.Add(carInfo);
            _storageService.Save();

            return sendResult;
        }

        public async Task<ECarChangesResult> EditSystemAsync(int editingCarId, string name, string imei, string secretKey, string serverAddress)
        {
            // First throws InvalidOperationException when no stored car has editingCarId.
            CarInfo updatingCarSystem = CarsInternal.First(x => x.Id == editingCarId);
            int updatingCarIndex = CarsInternal.IndexOf(updatingCarSystem);

            // Edits a clone so the stored car stays unchanged if the server rejects the new
            // values; the edited car goes through the same add call as a new car.
            CarInfo newCar = updatingCarSystem.Clone();
            newCar.CarName = name;
            newCar.IMEI = imei;
            newCar.SecretKey = secretKey;
            newCar.ServerAddress = serverAddress;
         
            ECarChangesResult sendResult = await SendSystemToTrackingServer(newCar);

            if (sendResult != ECarChangesResult.Success)
            {
                return sendResult;
            }

            CarsInternal[updatingCarIndex] = newCar;
            _storageService.Save();

            return sendResult;
        }

        /// <summary>
        /// Replaces the stored car that has the same Id without contacting the tracking server;
        /// throws InvalidOperationException if no stored car has that Id.
        /// </summary>
        public void UpdateCurrentCar(CarInfo car)
        {
            CarInfo updatingCarSystem = CarsInternal.First(x => x.Id == car.Id);
            int updatingCarIndex = CarsInternal.IndexOf(updatingCarSystem);
            CarsInternal[updatingCarIndex] = car;
            _storageService.Save();
        }

        public void Load()
        {
            _storageService.Load();
        }

        public void Save()
        {
            _storageService.Save();
        }

        public bool RemoveCar(int editingCarId)
        {
            // When no car matches, FirstOrDefault yields null and is passed to Remove; Save runs
            // only when Remove reports true.
            bool isSuccess = _storageService.Cars.Remove(CarsInternal.FirstOrDefault(x => x.Id == editingCarId));

            if (isSuccess)
            {
                _storageService.Save();
            }

            return isSuccess;
        }

        private IList<CarInfo> CarsInternal => _storageService.Cars;

        /// <summary>
        /// A NetError during authorization stays NetError, any other authorization failure becomes
        /// ServiceAuthFail, and a failed add is reported as NetError.
        /// </summary>
        private async Task<ECarChangesResult> SendSystemToTrackingServer(CarInfo carInfo)
        {
            AOResult<ETrackServiceAuthResult> authResult = await TrackingServiceAuthorizeAsync();

            if (!authResult.IsSuccess)
            {
                if (authResult.Result == ETrackServiceAuthResult.NetError)
                {
                    return ECarChangesResult.NetError;
                }

                return ECarChangesResult.ServiceAuthFail;
            }

            AOResult addingResult = await _gpsTrackingService.AddSystemAsync(carInfo);

            if (!addingResult.IsSuccess)
            {
                return ECarChangesResult.NetError;
            }

            return ECarChangesResult.Success;
        }
    }
}
