/*
 * Edits the display names of the additional channels. The constructor loads the names from the
 * system manager's shared "AdditionalChannelNames" property. Outside demo mode, any name still
 * missing is taken from the car setups service. The constructor also decides whether the third
 * channel is shown, based on the current model's features. The back command navigates away only
 * when every name fits the length limit; otherwise it shows an alert listing the offending
 * channels. Leaving the page writes the names back to the shared property and, outside demo mode,
 * also to the setups service, which is then saved.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using MagnuM.Enums;
using MagnuM.Helpers;
using MagnuM.Models;
using MagnuM.ProjConstants;
using MagnuM.Resources;
using Strings = MagnuM.Resources.Strings;
using MagnuM.Services.SystemManager;
using MagnuM.Services.SystemModelSwitch;
using MagnuM.Services.SystemSetup;
using Prism.Navigation;

namespace MagnuM.ViewModels
{
    public class AppSettingAdditionalChanelViewModel : BaseViewModel, INavigatedAware
    {

        #region Services
        private readonly INavigationService _navigationService;
        private readonly ISystemManager _systemManager;
        private readonly ISystemModelSwitchService _switchService;
        private readonly ICarSystemsSetupsService _carSystemsSetupsService;
        private readonly IUserDialogs _userDialog;
        #endregion


        #region Commands

        private string _AdditionalChanelOne;
        private string _AdditionalChanelTwo;
        private string _AdditionalChanelThree;

        private ICommand _backCommand;
        #endregion

        public AppSettingAdditionalChanelViewModel(IUserDialogs userDialog, ICarSystemsSetupsService carSystemsSetupsService,  INavigationService navigationService, ISystemManager systemManager, ISystemModelSwitchService switchService)
        {
            _navigationService = navigationService;
            _systemManager = systemManager;
            _switchService = switchService;
            _userDialog = userDialog;

            _carSystemsSetupsService = carSystemsSetupsService;
            // The model is read only here, so IsShowThirdAdditionalChannel reflects the model at
            // construction time and is not refreshed later by this class.
            var currentSystemModel = _systemManager.GetProperty<EModelSystem>("ModelSystem");

            IsShowThirdAdditionalChannel = _switchService.GetIsModelFeature(currentSystemModel, EModelFeature.AdditionalChannel_3);

            // Runs after all services are assigned because it reads from both the system manager
            // and the setups service.
            UpdateAdditionalChannelsState();
        }

        #region Bindable properties

        public string AdditionalChanelOne
        {
            get => _AdditionalChanelOne;
            set => SetProperty(ref _AdditionalChanelOne, value);
        }

        public string AdditionalChanelTwo
        {
            get => _AdditionalChanelTwo;
            set => SetProperty(ref _AdditionalChanelTwo, value);
        }

        public string AdditionalChanelThree
        {
            get => _AdditionalChanelThree;
            set => SetProperty(ref _AdditionalChanelThree, value);
        }

        #endregion

        /// <summary>
        /// Created on first access and reused for every later read.
        /// </summary>
        public ICommand BackCommand => _backCommand ?? (_backCommand = SingleExecutionCommand.FromAsyncFunc(OnBackCommand));

        #region Methods


        /// <summary>
        /// Nothing is reloaded here; the names are loaded once, in the constructor.
        /// </summary>
        public void OnNavigatedTo(NavigationParameters parameters)
        {
          
        }

        public void OnNavigatedFrom(NavigationParameters parameters)
        {
            var names = new AdditionalChannelNames()
            {
                FirstAdditionalChannel = AdditionalChanelOne,
                SecondAdditionalChannel = AdditionalChanelTwo,
                ThirdAdditionalChannel = AdditionalChanelThree,
            };

            // Stored before the demo check so that a demo session still keeps the edited names in
            // the shared property, where UpdateAdditionalChannelsState reads them on the next
            // construction.
            _systemManager.SetProperty("AdditionalChannelNames", names);

            if (_systemManager.IsDemo)
                return;

            _carSystemsSetupsService.AddChanel1Name = AdditionalChanelOne;
            _carSystemsSetupsService.AddChanel2Name = AdditionalChanelTwo;
            _carSystemsSetupsService.AddChanel3Name = AdditionalChanelThree;

            // Reached only outside demo mode; the three names are assigned to the service first so
            // that this save includes them.
            _carSystemsSetupsService.Save();
        }
        private Task OnBackCommand()
        {
            // An empty message means all three names passed. Otherwise the alert task is returned
            // and no navigation happens.
            var message = ValidateFields();
            if (!string.IsNullOrEmpty(message))
            {
                return _userDialog.AlertAsync(Strings.General.InvalidData + " " + message, Strings.General.Error, Strings.General.Ok);
            }

            return _navigationService.GoBackAsync();
        }
        #endregion

        private void UpdateAdditionalChannelsState()
        {
            // Shared names take priority: a name already held by the system manager is kept even
            // when the setups service has a different one.
            var names = _systemManager.GetProperty<AdditionalChannelNames>("AdditionalChannelNames");
            if (names != null)
            {
                AdditionalChanelOne = names.FirstAdditionalChannel;
                AdditionalChanelTwo = names.SecondAdditionalChannel;
                AdditionalChanelThree = names.ThirdAdditionalChannel;
            }

            if (_systemManager.IsDemo == false)
            {
                // The ?? fills only names that are still null. Example: the shared property holds
                // First = "A" and Second = null. Outside demo mode, Second becomes AddChanel2Name
                // and First stays "A".
                AdditionalChanelOne = AdditionalChanelOne ?? _carSystemsSetupsService.AddChanel1Name;
                AdditionalChanelTwo = AdditionalChanelTwo ?? _carSystemsSetupsService.AddChanel2Name;
                AdditionalChanelThree = AdditionalChanelThree ?? _carSystemsSetupsService.AddChanel3Name;
            }
        }

        private string ValidateFields()
        {
            var message = string.Empty;
            // A null name gives a null length, and the lifted comparison is then false, so unset
            // names pass. Only names longer than ADDITIONAL_CHANNEL_LENGTH are reported.
            if (AdditionalChanelOne?.Length > AppConstants.ADDITIONAL_CHANNEL_LENGTH)
            {
                message += Strings.General.AdditionalChanelOne;
            }
            if (AdditionalChanelTwo?.Length > AppConstants.ADDITIONAL_CHANNEL_LENGTH)
            {
                // The separator is added only when an earlier label is already in the message.
                // With the second and third names too long, the result is those two labels joined
                // by ", " with no leading separator.
                if (string.IsNullOrEmpty(message) == false)
                {
                    message += ", ";
                }

                message += Strings.General.AdditionalChanelTwo;
            }
            if (AdditionalChanelThree?.Length > AppConstants.ADDITIONAL_CHANNEL_LENGTH)
            {
                if (string.IsNullOrEmpty(message) == false)
                {
                    message += ", ";
                }

                message += Strings.General.AdditionalChanelThree;
            }

            return message;
        }
        #region Checking rights for functions

        /// <summary>
        /// Set only in the constructor, from the model feature check.
        /// </summary>
        private bool _IsShowThirdAdditionalChannel;
        public bool IsShowThirdAdditionalChannel
        {
            get => _IsShowThirdAdditionalChannel;
            set => SetProperty(ref _IsShowThirdAdditionalChannel, value);
        }
        #endregion
    }
}
