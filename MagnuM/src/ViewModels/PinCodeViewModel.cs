/*
 * Lets the user pick a saved car and enter a four-character PIN, then connects to the server with
 * them. Keypad presses arrive through ButtonCommand, which edits PinCode and calls CheckPinCode.
 * That method acts only once four characters are present: it calls ConnectAsync and routes each
 * result to an alert, a PIN reset, the edit-system page, a back step or the root page. The car
 * filter list comes from storage and is reloaded on later appearances. _prevView records whether
 * the page was opened from the add-or-edit page, and that decides where back presses and key
 * errors lead.
 */
using Acr.UserDialogs;
using MagnuM.Enums;
using MagnuM.Helpers;
using MagnuM.Interfaces;
using MagnuM.Models;
using MagnuM.Objects;
using MagnuM.Resources.Strings;
using MagnuM.Services.LocalStorage;
using MagnuM.Services.SystemManager;
using MagnuM.Services.SystemSetup;
using Prism.Logging;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace MagnuM.ViewModels
{
	public class PinCodeViewModel : BaseViewModel, INavigationAware
	{
		/// <summary>
		/// True only from construction until the first OnDisappearing. The constructor has already
		/// loaded CarList, so OnAppearing skips the reload while this is set and reloads from
		/// storage on every later appearance.
		/// </summary>
		bool _isFilterListNeedUpdate;

		readonly IUserDialogs _dialogsService;
		readonly ICarSystemsSetupsService _carSystemsSetupsService;
		readonly INavigationService _navigationService;
		readonly IStorageService _storageService;
		readonly ISystemManager _systemManager;

		/// <summary>
		/// Set from the prevView navigation parameter, and kept when a later navigation does not
		/// supply it.
		/// </summary>
		string _prevView;
		string _pinCode;
		EPinCodeStatus _isCorrectPinCode;
		string _carName;
		string _selectedCar;
		bool _isBackButtonVisible;
		ICommand _backCommand;
		ICommand _ButtonCommand;
		ICommand _EditSystemCommand;
		CarInfo _selectedFilter;
		ICommand _openFilterCommand;
		bool _isShowFilters;
		ICommand _addCarCommand;
		ICommand _hideFilterCommand;
		/// <summary>
		/// The constructor replaces this initial collection with one filled from storage.
		/// </summary>
		ObservableCollection<CarInfo> _CarList = new ObservableCollection<CarInfo>();

		public PinCodeViewModel(ICarSystemsSetupsService carSystemsSetupsService, ISystemManager systemManager, IUserDialogs dialogsService, INavigationService navigationService, IStorageService storageService)
		{
			_dialogsService = dialogsService;
			_navigationService = navigationService;
			_storageService = storageService;
			_systemManager = systemManager;
			_carSystemsSetupsService = carSystemsSetupsService;

			PinCode = "";
			IsCorrectPinCode = EPinCodeStatus.Default;
			IsShowFilters = false;
			_CarList = new ObservableCollection<CarInfo>(_storageService.Cars);
			_isFilterListNeedUpdate = true;
		}

		public string PinCode
		{
			get { return _pinCode; }
			set
			{
				SetProperty(ref _pinCode, value);
			}
		}


		public EPinCodeStatus IsCorrectPinCode
		{
			get { return _isCorrectPinCode; }
			set
			{
				SetProperty(ref _isCorrectPinCode, value);
			}
		}

		public string CarName
		{
			get { return _carName; }
			set
			{
				SetProperty(ref _carName, value);
			}
		}

		public string SelectedCar
		{
			get { return _selectedCar; }
			set
			{
				SetProperty(ref _selectedCar, value);
			}
		}

		public bool IsBackButtonVisible
		{
			get { return _isBackButtonVisible; }
			set
			{
				SetProperty(ref _isBackButtonVisible, value);
			}
		}

		public ICommand BackCommand
		{
			get { return _backCommand ?? (_backCommand = SingleExecutionCommand.FromAsyncFunc(OnBackCommandAsync)); }
		}
		public ICommand ButtonCommand
		{
			get { return _ButtonCommand ?? (_ButtonCommand = SingleExecutionCommand.FromAsyncFunc(OnButtonCommand)); }
		}
		public ICommand EditSystemCommand
		{
			get { return _EditSystemCommand ?? (_EditSystemCommand = SingleExecutionCommand.FromAsyncFunc(OnEditSystemCommandAsync)); }
		}


		public CarInfo SelectedFilter
		{
			get { return _selectedFilter; }
			set
			{
				// Reassigning the same car does nothing. Otherwise SelectedCar follows the new
				// car's CarName, so the new value is dereferenced.
				if (value == _selectedFilter)
					return;

				SetProperty(ref _selectedFilter, value);

				SelectedCar = value.CarName;
			}
		}
		public ObservableCollection<CarInfo> CarList
		{
			get { return _CarList; }
			set
			{
				SetProperty(ref _CarList, value);
			}
		}

		public ICommand OpenFilterCommand
		{
			get { return _openFilterCommand ?? (_openFilterCommand = new Command(OnOpenFilterCommand)); }
		}

		public bool IsShowFilters
		{
			get { return _isShowFilters; }
			set
			{
				// SetProperty returns false when the value is unchanged, so AllowPincodeInput is
				// only re-announced on a real change.
				if (!SetProperty(ref _isShowFilters, value))
					return;

				RaisePropertyChanged(nameof(AllowPincodeInput));
			}
		}

		/// <summary>
		/// The keypad is disabled while the car filter list is open.
		/// </summary>
		public bool AllowPincodeInput => !IsShowFilters;

		public ICommand AddCarCommand
		{
			get { return _addCarCommand ?? (_addCarCommand = new Command(OnAddCarCommand)); }
		}
		public ICommand HideFilterCommand
		{
			get { return _hideFilterCommand ?? (_hideFilterCommand = new Command(OnHideFilterCommand)); }
		}

		public override void OnAppearing()
		{
			base.OnAppearing();

			if (_isFilterListNeedUpdate) return;
			CarList = new ObservableCollection<CarInfo>(_storageService.Cars);
		}

		public override void OnDisappearing()
		{
			// Closing the filter list here means PIN input is enabled again when the page returns.
			IsShowFilters = false;
			// From now on, every OnAppearing reloads CarList so that changes made to storage while
			// the page was hidden are shown.
			_isFilterListNeedUpdate = false;
			base.OnDisappearing();
		}

		public void OnNavigatingTo(NavigationParameters parameters)
		{
			// On back navigation the car is optional and replaces the selection only when
			// supplied. On forward navigation the car parameter is expected.
			if (parameters.GetNavigationMode() == NavigationMode.Back)
			{
				CarInfo c = null;
				if (parameters.TryGetValue("car", out c))
				{
					SelectedFilter = c;
				}
			}
			else
			{
				SelectedFilter = (CarInfo)parameters["car"];
			}
			if (parameters.ContainsKey("prevView"))
			{
				_prevView = (string)parameters["prevView"];
			}
			// The back button is shown only when the page knows which view opened it.
			IsBackButtonVisible = _prevView != null;
		}

		public async void OnNavigatedTo(NavigationParameters parameters)
		{
			await WaitViewAppearing();

			// On forward navigation with saved passwords and a stored PIN, the PIN is filled in
			// and checked at once. Returning by back navigation does not retry.
			if (parameters.GetNavigationMode() != NavigationMode.Back && _storageService.AppSettings.SavePasswords
			&& _storageService.AppSettings.PinCode != null)
			{
				PinCode = _storageService.AppSettings.PinCode;
				await CheckPinCode();
			}
		}

		public void OnNavigatedFrom(NavigationParameters parameters)
		{
		}

		#region -- Private helpers --

		bool IsPrevViewAddOrEditSystem
		{
			get { return _prevView != null && _prevView == "AddOrEditSystemView"; }
		}

		/// <summary>
		/// When the page was opened from the add-or-edit page, going back hands that page the
		/// current car as editingCar.
		/// </summary>
		Task OnBackCommandAsync()
		{
			return IsPrevViewAddOrEditSystem
				? EditSystemBackAsync()
				: _navigationService.GoBackAsync();
		}

		Task EditSystemBackAsync()
		{
			var navigationParameters = new NavigationParameters
			{
				{ "editingCar", SelectedFilter }
			};
			return _navigationService.GoBackAsync(navigationParameters);
		}

		/// <summary>
		/// param is the pressed key. "delete" drops the last character, and anything else is
		/// appended while fewer than four characters are present. E.g. "12" plus "3" gives "123"
		/// with no connection; then "4" gives "1234" and CheckPinCode connects.
		/// </summary>
		Task OnButtonCommand(object param)
		{
			var action = param as string;

			if (action == "delete")
			{
				if (PinCode.Length > 0)
					PinCode = PinCode.Remove(PinCode.Length - 1, 1);
			}
			else
			{
				if (PinCode.Length < 4)
					PinCode = PinCode + action;
			}

			return CheckPinCode();
		}
		async void OnAddCarCommand()
		{
			// Opens the add-or-edit page with no parameters, unlike EditSystemAsync, which passes
			// Edit mode and the selected car.
			await _navigationService.NavigateAsync("AddOrEditSystemView");
		}

		Task OnEditSystemCommandAsync()
		{
			return EditSystemAsync();
		}

		Task EditSystemAsync()
		{
			var navigationParameters = new NavigationParameters
			{
				{ "viewMode", EViewMode.Edit },
				{ "editingCar", SelectedFilter }
			};
			return _navigationService.NavigateAsync("AddOrEditSystemView", navigationParameters);
		}

		/// <summary>
		/// Does nothing unless exactly four characters are present. CurrentCar is set before
		/// connecting, and the loading dialog is disposed once ConnectAsync returns.
		/// </summary>
		async Task CheckPinCode()
		{
			if (PinCode.Length != 4)
				return;

			_carSystemsSetupsService.CurrentCar = SelectedFilter;

			AOResult<EServerConnectionResult?> connectionResult;

			using (_dialogsService.Loading(General.ConenctingToTheServer))
			{
				connectionResult = await _systemManager.ConnectAsync(
					isDemo: false,
					carInfo: SelectedFilter,
					pinCode: PinCode);
			}

			await WaitViewAppearing();

			if (connectionResult.Exception != null)
			{
				await _dialogsService.AlertAsync(General.ServerUnavailableMessage, General.Error);
				PinCode = "";
				return;
			}

			// Results are handled in groups; any value not listed below falls to the final branch.
			var result = connectionResult.Result.Value;
			if (result == EServerConnectionResult.ConnectionSuccessfull)
			{
				// On success the car GUID is remembered, and the PIN is stored only when
				// SavePasswords is on. Storage is saved, then the same settings and the setups
				// service's three additional-channel names are pushed into the system manager.
				_storageService.AppSettings.SavedCarGUID = SelectedFilter.GUID;
				if (_storageService.AppSettings.SavePasswords)
				{
					_storageService.AppSettings.PinCode = PinCode;
				}
				_storageService.Save();
				_systemManager.SetProperty(nameof(_systemManager.SavePasswords), _storageService.AppSettings.SavePasswords);
				_systemManager.SetProperty(nameof(_systemManager.PinCode), PinCode);
				var addChannelNames = new AdditionalChannelNames
				{
					FirstAdditionalChannel = _carSystemsSetupsService.AddChanel1Name,
					SecondAdditionalChannel = _carSystemsSetupsService.AddChanel2Name,
					ThirdAdditionalChannel = _carSystemsSetupsService.AddChanel3Name
				};
				_systemManager.SetProperty(nameof(_systemManager.AdditionalChannelNames), addChannelNames);

				IsCorrectPinCode = EPinCodeStatus.Correct;
				// The 700 ms pause keeps the Correct status visible. The absolute URI then
				// replaces the navigation stack with the root page.
				await Task.Delay(700);
				await _navigationService.NavigateAsync("/NavView/RootView");
			}
			else if (result == EServerConnectionResult.CarNotFound || result == EServerConnectionResult.InvalidSecretKey)
			{
				await _dialogsService.AlertAsync(
					result == EServerConnectionResult.CarNotFound ? General.ErrorCarNotFound : General.ErrorInvalidSecretKey, General.Error);

				// A car or secret-key error sends the user to edit the car. They go back to the
				// add-or-edit page if they came from it; otherwise the PIN is cleared and that
				// page opens in Edit mode.
				if (IsPrevViewAddOrEditSystem)
				{
					await EditSystemBackAsync();
				}
				else
				{
					PinCode = "";
					await EditSystemAsync();
				}
			}
			else if (result == EServerConnectionResult.ConnectionTimeout || result == EServerConnectionResult.ServerIsUnaccessible || result == EServerConnectionResult.CryptoError)
			{
				// CryptoError shows the general failure message, and timeouts or an unreachable
				// server show the server-unavailable one. Either way the PIN is cleared for a
				// retry.
				await _dialogsService.AlertAsync(
					result == EServerConnectionResult.CryptoError ? General.OperationFailedMessage : General.ServerUnavailableMessage,
					General.Error);

				PinCode = "";
			}
			else if (result == EServerConnectionResult.UnknownSystem)
			{
				await _dialogsService.AlertAsync(General.ModelUnsupportedMessage, General.Error);

				// An unsupported model returns to the previous page.
				await _navigationService.GoBackAsync();
			}
			else
			{
				// Any other result shows the Incorrect state for two seconds, then clears the PIN
				// and resets the status so entry can start again.
				IsCorrectPinCode = EPinCodeStatus.Incorrect;
				await Task.Delay(2000);
				PinCode = "";
				IsCorrectPinCode = EPinCodeStatus.Default;
			}
		}

		void OnOpenFilterCommand() { IsShowFilters = true; }
		void OnHideFilterCommand() { IsShowFilters = false; }
		#endregion
	}
}
