/*
 * Backs the form for adding a car system or changing one, holding its name, IMEI, secret key and
 * an optional server address that is shown on demand. Navigation parameters set Mode and the car
 * being edited, and UpdateViewDependOnMode turns them into a title and prefilled fields. Add and
 * Edit share one sequence: an empty-field check, a converter-based validity check, then the
 * service call under a loading dialog. On success they either go back or push PinCodeView, and on
 * failure they show an alert. Delete removes the car by the stored id and then either goes back or
 * restarts at RegistrationView.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using MagnuM.Converters.AddSystemConverters;
using MagnuM.Enums;
using MagnuM.Helpers;
using MagnuM.Objects;
using MagnuM.Services.SystemSetup;
using Prism.Navigation;
using Xamarin.Forms;

namespace MagnuM.ViewModels
{
    public class AddOrEditSystemViewModel : BaseViewModel, INavigatingAware
    {
        #region --- Private Vars ---

        private readonly INavigationService _navigationService;
        private readonly IUserDialogs _userDialog;
        private readonly ICarSystemsSetupsService _carSystemsSetupsService;

        /// <summary>
        /// Id of the car being edited, taken from the "editingCar" parameter in OnNavigatingTo; it
        /// stays 0 in add mode and is the key used by both Edit and Delete.
        /// </summary>
        private int _editingCarId;
        /// <summary>
        /// Set only when the page is returned to with an "editingCar" parameter; OnEditCommandAsync
        /// passes its negation as pinCodeViewExist, so true makes a successful edit push
        /// PinCodeView instead of going back.
        /// </summary>
        private bool _isEditCarFallbcak;        
        private EViewMode _Mode;
        private string _Title;
        private string _name;
        private string _imei;
        private string _secretKey;
        private string _AdditionalSettings;
        private string _AdditionalSettingsButtonTitle;
        private bool _IsShowAdditionalSettings;

        private ICommand _backCommand;
        private ICommand _faqCommand;
        private ICommand _imeiMoreInfoCommand;
        private ICommand _secretKeyMoreInfoCommand;
        private ICommand _addCommand;
        private ICommand _deleteCommand;
        private ICommand _editCommand;
        private ICommand _ShowOrHideAdditionalSettingCommand;

        #endregion


        #region -- Public properties --

        public EViewMode Mode
        {
            get => _Mode;
            set => SetProperty(ref _Mode, value);
        }

        public string Title
        {
            get => _Title;
            set => SetProperty(ref _Title, value);
        }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public string Imei
        {
            get => _imei;
            set => SetProperty(ref _imei, value);
        }

        public string SecretKey
        {
            get => _secretKey;
            set => SetProperty(ref _secretKey, value);
        }

        public string AdditionalSettings
        {
            get => _AdditionalSettings;
            set => SetProperty(ref _AdditionalSettings, value);
        }

        public string AdditionalSettingsButtonTitle
        {
            get => _AdditionalSettingsButtonTitle;
            set => SetProperty(ref _AdditionalSettingsButtonTitle, value);
        }


        public bool IsShowAdditionalSettings
        {
            get => _IsShowAdditionalSettings;
            set => SetProperty(ref _IsShowAdditionalSettings, value);
        }

        #endregion


        #region -- Public Commands --

        public ICommand BackCommand => _backCommand ?? (_backCommand = SingleExecutionCommand.FromAsyncFunc(OnBackCommandAsync));

        public ICommand FaqCommand => _faqCommand ?? (_faqCommand = SingleExecutionCommand.FromAsyncFunc(OnFaqCommandAsync));

        public ICommand ImeiMoreInfoCommand => _imeiMoreInfoCommand ?? (_imeiMoreInfoCommand = SingleExecutionCommand.FromAsyncFunc(OnImeiMoreInfoCommandAsync));

        public ICommand SecretKeyMoreInfoCommand => _secretKeyMoreInfoCommand ?? (_secretKeyMoreInfoCommand = SingleExecutionCommand.FromAsyncFunc(OnSecretKeyMoreInfoCommandAsync));

        public ICommand AddCommand => _addCommand ?? (_addCommand = SingleExecutionCommand.FromAsyncFunc(OnAddCommandAsync));

        public ICommand DeleteCommand => _deleteCommand ?? (_deleteCommand = SingleExecutionCommand.FromAsyncFunc(OnDeleteCommandAsync));

        public ICommand EditCommand => _editCommand ?? (_editCommand = SingleExecutionCommand.FromAsyncFunc(OnEditCommandAsync));

        public ICommand ShowOrHideAdditionalSettingCommand => _ShowOrHideAdditionalSettingCommand ?? (_ShowOrHideAdditionalSettingCommand = new Command(OnShowOrHideAdditionalSettingCommand));

        #endregion

        public AddOrEditSystemViewModel(INavigationService navigationService, IUserDialogs userDialog, ICarSystemsSetupsService carSystemsSetupsService)
        {
            _navigationService = navigationService;
            _userDialog = userDialog;
            // Starts with the "show" text because IsShowAdditionalSettings starts false;
            // OnShowOrHideAdditionalSettingCommand keeps the two in step afterwards.
            AdditionalSettingsButtonTitle = MagnuM.Resources.Strings.General.ShowAdditionalSettings;

            _carSystemsSetupsService = carSystemsSetupsService;

            // Add is the default so the page has a title before any navigation parameters arrive;
            // OnNavigatingTo may switch it to Edit.
            Mode = EViewMode.Add;

            UpdateViewDependOnMode(null);
        }

        /// <summary>
        /// On back navigation only an "editingCar" parameter matters: it forces Edit mode and
        /// refills the fields, and the early return stops "viewMode" from being read. On forward
        /// navigation "viewMode" and "editingCar" are both optional, and a missing car leaves the
        /// fields as they were.
        /// </summary>
        public void OnNavigatingTo(NavigationParameters parameters)
        {
            CarInfo editingCar = null;

            if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                if (parameters.ContainsKey("editingCar"))
                {
                    _isEditCarFallbcak = true;
                    Mode = EViewMode.Edit;
                    editingCar = parameters.GetValue<CarInfo>("editingCar");
                    _editingCarId = editingCar.Id;
                    UpdateViewDependOnMode(editingCar);
                }

                return;
            }

            if (parameters.ContainsKey("viewMode"))
            {
                Mode = (EViewMode)parameters["viewMode"];
            }

            if (parameters.ContainsKey("editingCar"))
            {
                editingCar = (CarInfo)parameters["editingCar"];
                _editingCarId = editingCar.Id;
            }

            UpdateViewDependOnMode(editingCar);
        }

        #region -- Private methods --

        /// <summary>
        /// Only Edit mode copies the car into the form, with ServerAddress going into
        /// AdditionalSettings; a null car keeps the current field values. Every other mode just
        /// gets the new-car title.
        /// </summary>
        private void UpdateViewDependOnMode(CarInfo editingCar)
        {
            switch (Mode)
            {
                case EViewMode.Edit:
                    Title = MagnuM.Resources.Strings.General.Edit;
                    if (editingCar != null)
                    {
                        Name = editingCar.CarName;
                        AdditionalSettings = editingCar.ServerAddress;
                        Imei = editingCar.IMEI;
                        SecretKey = editingCar.SecretKey;
                    }
                    break;

                default:
                    Title = MagnuM.Resources.Strings.General.NewAuto;
                    break;
            }
        }    

        private Task OnBackCommandAsync() => _navigationService.GoBackAsync();

        private Task OnFaqCommandAsync() => _navigationService.NavigateAsync("HelpView");

        private Task OnImeiMoreInfoCommandAsync() => _navigationService.NavigateAsync("IMEIInfoView", null, true);

        private Task OnSecretKeyMoreInfoCommandAsync() => _navigationService.NavigateAsync("EncryptionKeyInfoView", null, true);

        /// <summary>
        /// Stops at the first failed check with an alert, so the service is only called when every
        /// required field is filled and no converter flags a value.
        /// </summary>
        private async Task OnAddCommandAsync()
        {
            if (!CheckEmptyFields())
            {
                await _userDialog.AlertAsync(MagnuM.Resources.Strings.General.FillAllEntry, MagnuM.Resources.Strings.General.Error, MagnuM.Resources.Strings.General.Ok);
                return;
            }

            var invalidFields = CheckValidateFields();

            if (!string.IsNullOrEmpty(invalidFields))
            {
                await _userDialog.AlertAsync(MagnuM.Resources.Strings.General.InvalidData + invalidFields, MagnuM.Resources.Strings.General.Error, MagnuM.Resources.Strings.General.Ok);
                return;
            }

            // Read before AddSystemAsync so it reflects whether a system existed before this one:
            // true means go back to the existing PinCodeView, false means push a new one.
            var isAvailableSystem = _carSystemsSetupsService.IsAnySystemAdded;

            ECarChangesResult result;

            // Disposing the loading handle closes the dialog, so it is gone before any navigation
            // or alert below.
            using (_userDialog.Loading(MagnuM.Resources.Strings.General.ExecutingOperation))
            {
                result = await _carSystemsSetupsService.AddSystemAsync(new CarInfo { CarName = Name, IMEI = Imei, SecretKey = SecretKey, ServerAddress = AdditionalSettings });
            }
            if (result == ECarChangesResult.Success)
            {
                await NavigateToPinCodeCorrectlyAsync(_carSystemsSetupsService.LastCar, isAvailableSystem);
            }
            else
            {
                await WaitViewAppearing();
                // NetError gets the server-unavailable message, and any other non-success result
                // gets the generic unexpected-error message.
                await _userDialog.AlertAsync(result == ECarChangesResult.NetError ? MagnuM.Resources.Strings.General.ServerUnavailableMessage : MagnuM.Resources.Strings.General.UnexpectedErrorMessage, MagnuM.Resources.Strings.General.Error);
            }
        }

        /// <summary>
        /// Removes the car at once using _editingCarId. If systems remain, it goes back passing
        /// LastCar as "car". Otherwise the absolute "/NavView/RegistrationView" URI replaces the
        /// navigation stack.
        /// </summary>
        private Task OnDeleteCommandAsync()
        {
            _carSystemsSetupsService.RemoveCar(_editingCarId);
 
            return _carSystemsSetupsService.IsAnySystemAdded 
                ? _navigationService.GoBackAsync(new NavigationParameters { {"car", _carSystemsSetupsService.LastCar } })
                : _navigationService.NavigateAsync("/NavView/RegistrationView", null, null, false);
        }

        /// <summary>
        /// Same checks and dialogs as OnAddCommandAsync, but it updates the car identified by
        /// _editingCarId instead of creating one.
        /// </summary>
        private async Task OnEditCommandAsync()
        {
            if (!CheckEmptyFields())
            {
                await _userDialog.AlertAsync(MagnuM.Resources.Strings.General.FillAllEntry, MagnuM.Resources.Strings.General.Error, MagnuM.Resources.Strings.General.Ok);
                return;
            }

            var invalidFields = CheckValidateFields();

            if (!string.IsNullOrEmpty(invalidFields))
            {
                await _userDialog.AlertAsync(MagnuM.Resources.Strings.General.InvalidData + invalidFields, MagnuM.Resources.Strings.General.Error, MagnuM.Resources.Strings.General.Ok);
                return;
            }

            ECarChangesResult result;

            using (_userDialog.Loading(MagnuM.Resources.Strings.General.ExecutingOperation))
            {
                result = await _carSystemsSetupsService.EditSystemAsync(_editingCarId, Name, Imei, SecretKey, AdditionalSettings);
            }

            if (result == ECarChangesResult.Success)
            {
                // The edited car is looked up again in Cars by id, and First throws if no car has
                // that id; the PinCodeView choice depends on _isEditCarFallbcak.
                await NavigateToPinCodeCorrectlyAsync(_carSystemsSetupsService.Cars.First(x => x.Id == _editingCarId), !_isEditCarFallbcak);
            }
            else
            {
                await WaitViewAppearing();
                await _userDialog.AlertAsync(result == ECarChangesResult.NetError ? MagnuM.Resources.Strings.General.ServerUnavailableMessage : MagnuM.Resources.Strings.General.UnexpectedErrorMessage, MagnuM.Resources.Strings.General.Error);
            }
        }

        /// <summary>
        /// When pinCodeViewExist is true it goes back with the car. Otherwise it pushes PinCodeView
        /// with the car and prevView "AddOrEditSystemView", so that page knows where it came from.
        /// </summary>
        private Task NavigateToPinCodeCorrectlyAsync (CarInfo car, bool pinCodeViewExist)
        {
            var navigationParams = new NavigationParameters { { "car", car} };
            
            if (!pinCodeViewExist)
            {
                navigationParams.Add("prevView", "AddOrEditSystemView");

                return _navigationService.NavigateAsync("PinCodeView", navigationParams);
            }
            
            return _navigationService.GoBackAsync(navigationParams);
        }

        /// <summary>
        /// Returns false if any required field is null or empty. Whitespace counts as filled, and
        /// AdditionalSettings is required only while its section is shown.
        /// </summary>
        private bool CheckEmptyFields()
        {
            if (string.IsNullOrEmpty(Name) ||
                string.IsNullOrEmpty(Imei) ||
                string.IsNullOrEmpty(SecretKey) ||
                (IsShowAdditionalSettings && string.IsNullOrEmpty(AdditionalSettings)))
            {
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Each converter result is cast to bool, and true marks the field invalid. Labels are
        /// joined with ", " and each gets a leading space, so an invalid name and IMEI give " Name,
        /// Imei" in the localized texts. This is appended directly to the InvalidData message. An
        /// empty result means every checked field passed.
        /// </summary>
        private string CheckValidateFields()
        {
            string invalidFields = "";

            if ((bool)new NameToErrorLabelVisibleConverter().Convert(Name, GetType(), null, null))
            {
                invalidFields += " " + MagnuM.Resources.Strings.General.Name;
            }

            if ((bool)new ImeiToErrorLabelVisibleConverter().Convert(Imei, GetType(), null, null))
            {
                if (invalidFields != "") invalidFields += ", ";
                invalidFields += " " + MagnuM.Resources.Strings.General.Imei;
            }

            if ((bool)new SecretKeyToErrorLabelVisibleConverter().Convert(SecretKey, GetType(), null, null))
            {
                if (invalidFields != "") invalidFields += ", ";
                invalidFields += " " + MagnuM.Resources.Strings.General.SecretKey;
            }

            // The && short-circuits, so the server-address converter never runs while the section
            // is hidden, matching CheckEmptyFields.
            if (IsShowAdditionalSettings && (bool)new AdresServerToErrorLabelVisibleConverter().Convert(AdditionalSettings, GetType(), null, null))
            {
                if (invalidFields != "") invalidFields += ", ";
                invalidFields += " " + MagnuM.Resources.Strings.General.ServerAdress;
            }

            return invalidFields;
        }

        /// <summary>
        /// Flips visibility and then picks the button text from the new state, so the button always
        /// offers the opposite action.
        /// </summary>
        private void OnShowOrHideAdditionalSettingCommand()
        {
            IsShowAdditionalSettings = !IsShowAdditionalSettings;

            AdditionalSettingsButtonTitle = IsShowAdditionalSettings ? MagnuM.Resources.Strings.General.HideAdditionalSettings : MagnuM.Resources.Strings.General.ShowAdditionalSettings;
        }

        #endregion
    }
}
