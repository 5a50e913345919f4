/*
 * Drives the application settings screen. On construction it reads the current system model and
 * sets a visibility flag for each optional feature the model-switch service reports. It then
 * subscribes so that IsSavePassword follows the system manager's SavePasswords value. Each command
 * only navigates to a sub-page, the help page or back. Leaving the page pushes IsSavePassword to
 * the system manager and, outside demo mode, persists it to storage along with the PIN code, or
 * clears the PIN.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using CarouselView.FormsPlugin.Abstractions;
using MagnuM.Enums;
using MagnuM.Helpers;
using MagnuM.Resources;
using MagnuM.Services.LocalStorage;
using MagnuM.Services.SystemManager;
using MagnuM.Services.SystemModelSwitch;
using Prism.Navigation;
using Xamarin.Forms;

namespace MagnuM.ViewModels
{
    public class AppSettingsViewModel : BaseViewModel, INavigatedAware
    {
        /// <summary>
        /// Injected services. The system manager supplies the model, the SavePasswords and PinCode
        /// values and the demo flag, while storage receives the persisted settings.
        /// </summary>
        private readonly INavigationService _navigationService;
        private readonly ISystemManager _systemManager;
        private readonly IStorageService _storageService;
        private readonly ISystemModelSwitchService _systemModelSwitchService;

        /// <summary>
        /// Backing fields for the feature flags start false, and UpdateSystemFeature can only raise
        /// them to true, so a feature the model lacks keeps its flag false.
        /// </summary>
        private bool _IsNeedAdditionalChanel;
        private bool _IsNeedAutoRunningEngine;
        private bool _IsNeedSystemInformation;
        private bool _IsNeedNotificationSettings;
        private bool _IsSavePassword;
        /// <summary>
        /// Each command instance is created on first access of the matching property and then
        /// cached here.
        /// </summary>
        private ICommand _AdditionalChanelCommand;
        private ICommand _NotificationSettingsCommand;
        private ICommand _AutoRunningEngineCommand;
        private ICommand _SystemInformationCommand;
        private ICommand _backCommand;
        private ICommand _faqCommand;

        #region Ctor

        /// <summary>
        /// The system manager and model-switch service are assigned before UpdateSystemFeature runs
        /// because it reads both. Storage is not read there, so assigning it afterwards does not
        /// affect the result. Subscribe comes last.
        /// </summary>
        public AppSettingsViewModel(ISystemManager systemManager, INavigationService navigationService,
                                    IStorageService storageService,
                                    ISystemModelSwitchService systemModelSwitchService)
        {
            _navigationService = navigationService;
            _systemManager = systemManager;
            _systemModelSwitchService = systemModelSwitchService;
            UpdateSystemFeature();
            _storageService = storageService;
            Subscribe();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Unlike the other three feature flags, this one has a public setter, so a binding or
        /// caller can change it after construction.
        /// </summary>
        public bool IsNeedAdditionalChanel
        {
            get => _IsNeedAdditionalChanel;
            set => SetProperty(ref _IsNeedAdditionalChanel, value);
        }

        public bool IsNeedAutoRunningEngine
        {
            get => _IsNeedAutoRunningEngine;
            private set => SetProperty(ref _IsNeedAutoRunningEngine, value);
        }

        public bool IsNeedSystemInformation
        {
            get => _IsNeedSystemInformation;
            private set => SetProperty(ref _IsNeedSystemInformation, value);
        }

        public bool IsNeedNotificationSettings
        {
            get => _IsNeedNotificationSettings;
            private set => SetProperty(ref _IsNeedNotificationSettings, value);
        }

        /// <summary>
        /// Two-way toggle: it follows SavePasswords through the subscription and is written back to
        /// the system manager and storage in OnNavigatedFrom.
        /// </summary>
        public bool IsSavePassword
        {
            get => _IsSavePassword;
            set => SetProperty(ref _IsSavePassword, value);
        }

        #endregion

        #region Commands

        /// <summary>
        /// Each command is built once, on the first read of its property, wraps a single navigation
        /// call, and is reused from the cached field afterwards.
        /// </summary>
        public ICommand AdditionalChanelCommand => _AdditionalChanelCommand ??
                                                   (_AdditionalChanelCommand =
                                                       SingleExecutionCommand.FromAsyncFunc(
                                                           OnAdditionalChanelCommand));

        public ICommand NotificationSettingsCommand => _NotificationSettingsCommand ??
                                                       (_NotificationSettingsCommand =
                                                           SingleExecutionCommand.FromAsyncFunc(
                                                               OnNotificationSettingsCommand));

        public ICommand AutoRunningEngineCommand => _AutoRunningEngineCommand ??
                                                    (_AutoRunningEngineCommand =
                                                        SingleExecutionCommand.FromAsyncFunc(
                                                            OnAutoRunningEngineCommand));

        public ICommand SystemInformationCommand => _SystemInformationCommand ??
                                                    (_SystemInformationCommand =
                                                        SingleExecutionCommand.FromAsyncFunc(
                                                            OnSystemInformationCommand));
        public ICommand BackCommand => _backCommand ??
                                       (_backCommand =
                                           SingleExecutionCommand.FromAsyncFunc(
                                               OnBackCommand));

        public ICommand FaqCommand => _faqCommand ??
                                      (_faqCommand =
                                          SingleExecutionCommand.FromAsyncFunc(OnFaqCommandAsync));

        #endregion

        #region INavigatedAware implementation

        /// <summary>
        /// Nothing is refreshed on arrival: the flags were set in the constructor, and the toggle
        /// follows the subscription.
        /// </summary>
        public void OnNavigatedTo(NavigationParameters parameters)
        {
        }

        /// <summary>
        /// Commits the toggle when leaving the page. The system manager is updated first, even in
        /// demo mode, so the in-memory setting always matches the toggle; persisting to storage
        /// happens only outside demo mode.
        /// </summary>
        public void OnNavigatedFrom(NavigationParameters parameters)
        {
            _systemManager.SetProperty(nameof(_systemManager.SavePasswords), IsSavePassword);
            if (_systemManager.IsDemo)
                return;
            _storageService.AppSettings.SavePasswords = IsSavePassword;
            // The PIN is copied into storage only while passwords are saved. Turning the option
            // off writes null, so no stored PIN remains.
            if (IsSavePassword)
                _storageService.AppSettings.PinCode = _systemManager.GetProperty<string>(nameof(_systemManager.PinCode));
            else
                _storageService.AppSettings.PinCode = null;
                
            // Save runs once, after both SavePasswords and PinCode are set, so the two are
            // persisted together.
            _storageService.Save();
        }

        #endregion

        #region Commands implementation
        
        private Task OnFaqCommandAsync() => _navigationService.NavigateAsync("HelpView");

        private Task OnAdditionalChanelCommand() => _navigationService.NavigateAsync("AppSettingAdditionalChanelView");

        private Task OnNotificationSettingsCommand() => _navigationService.NavigateAsync("AppSettingNotificationSettingView");

        private Task OnAutoRunningEngineCommand() => _navigationService.NavigateAsync("AppSettingAutoRunningEngineView");

        private Task OnSystemInformationCommand() => _navigationService.NavigateAsync("SystemInformationView");

        private Task OnBackCommand() => _navigationService.GoBackAsync();

        #endregion

        #region Other

        /// <summary>
        /// Asks the switch service, one feature at a time, whether the current model has it.
        /// Example: a model that reports only AddedChanel and AutoRunEngine sets
        /// IsNeedAdditionalChanel and IsNeedAutoRunningEngine to true, and the other two stay
        /// false.
        /// </summary>
        private void UpdateSystemFeature()
        {
            EModelSystem modelSystem = _systemManager.GetProperty<EModelSystem>(nameof(_systemManager.ModelSystem));

            bool needFeat = _systemModelSwitchService.GetIsModelFeature(modelSystem, EModelFeature.AddedChanel);
            if (needFeat)
                IsNeedAdditionalChanel = true;

            needFeat = _systemModelSwitchService.GetIsModelFeature(modelSystem, EModelFeature.NeedNotification);
            if (needFeat)
                IsNeedNotificationSettings = true;

            needFeat = _systemModelSwitchService.GetIsModelFeature(modelSystem, EModelFeature.AutoRunEngine);
            if (needFeat)
                IsNeedAutoRunningEngine = true;
            needFeat = _systemModelSwitchService.GetIsModelFeature(modelSystem, EModelFeature.AvailableSysFunction);
            if (needFeat)
                IsNeedSystemInformation = true;
        }

        /// <summary>
        /// The callback ignores the value it is handed. It re-reads SavePasswords from the system
        /// manager and assigns it to IsSavePassword, so the binding sees the change.
        /// </summary>
        private void Subscribe()
        {
            _systemManager.WeakSubscribeToExtProperty<bool>(nameof(_systemManager.SavePasswords),
                                                             prop =>
                                                             {
                                                                 IsSavePassword =
                                                                     _systemManager.GetProperty<bool>(
                                                                         nameof(_systemManager.SavePasswords));
                                                             });
        }

        #endregion
    }
}
