/*
 * Bootstraps the Prism application on a Unity container: it registers services and navigable
 * pages, then picks the first page from the stored car system setup. Most services are built once
 * during registration and shared. The app lifecycle ties the parts together. OnSleep records
 * whether a server connection existed, notifies the system manager and, if connected, starts a
 * delayed background disconnect with a fresh cancellation token. OnResume cancels that token and
 * either logs out or resumes the system manager, based on the flag saved at sleep.
 */
using MagnuM.Converters;
using MagnuM.Services.Analytics;
using MagnuM.Services.ContactUs;
using MagnuM.Services.DataTransfering;
using MagnuM.Services.DeviceInfo;
using MagnuM.Services.Backgrounding;
using MagnuM.Services.Crypto;
using MagnuM.Services.Json;
using MagnuM.Services.LocalStorage;
using MagnuM.Services.Rest;
using MagnuM.Services.SystemModelSwitch;
using MagnuM.Services.Tracking;
using MagnuM.Services.Vibration;
using MagnuM.Services.VibrationService;
using MagnuM.Views;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Unity;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using Prism.Navigation;
using Prism.Unity;
using System;
using System.Net.Sockets;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;
using MagnuM.Executors.Logout;
using MagnuM.ProjConstants;
using MagnuM.Services.SystemManager;
using MagnuM.Services.SystemSetup;

namespace MagnuM
{
    public partial class App : PrismApplication
    {
        /// <summary>
        /// Resolved in OnInitialized and used later by the sleep and resume handlers.
        /// </summary>
        private ISystemManager _systemManager;
        private ILogoutExecutor _logoutExecutor;
        private IBackgroundDisconnectService _backgroundDisconnectService;
        /// <summary>
        /// A new source is created on every sleep. Resume cancels it so a pending delayed
        /// disconnect is abandoned.
        /// </summary>
        private CancellationTokenSource _cts;
        /// <summary>
        /// Snapshot taken at sleep time; resume reads it instead of the live value to choose
        /// between logout and a normal resume.
        /// </summary>
        private bool _prevServerConnectionWasEstablished;

        /// <summary>
        /// Lets code outside constructor injection reach the container. It casts Current to App, so
        /// it only works once this App is the running application.
        /// </summary>
        public static T Resolve<T>()
        {
            return (Current as App).Container.Resolve<T>();
        }

        /// <summary>
        /// The parameterless form passes a null initializer, so only the registrations below apply.
        /// </summary>
        public App()
            : this(null)
        {
        }

        public App(IPlatformInitializer initializer)
            : base(initializer)
        {
        }

        protected override async void OnInitialized()
        {
            MagnuM.Resources.Resources.Init();

            InitializeComponent();
            _logoutExecutor = Resolve<ILogoutExecutor>();
            _systemManager = Resolve<ISystemManager>();
            _backgroundDisconnectService = Resolve<IBackgroundDisconnectService>();
            var carSystemSetupService = Resolve<ICarSystemsSetupsService>();

            // Stored setup must be loaded before IsIntroShowed, IsAnySystemAdded or
            // DefaultCarForConnect are read.
            carSystemSetupService.Load();

            // With the intro unseen, IntroView opens. If it was seen and a system exists, the pin
            // code page opens inside NavView with the default car as the "car" parameter.
            // Otherwise registration opens. The leading slash makes these absolute routes, which
            // replace the navigation stack.
            if (!carSystemSetupService.IsIntroShowed)
            {
                await NavigationService.NavigateAsync("IntroView");
            }
            else if (carSystemSetupService.IsAnySystemAdded)
            {
                NavigationParameters parameters = new NavigationParameters();
                parameters.Add("car", carSystemSetupService.DefaultCarForConnect);
                await NavigationService.NavigateAsync("/NavView/PinCodeView", parameters);
            }
            else
            {
                await NavigationService.NavigateAsync("/NavView/RegistrationView");
            }
        }

        protected override void RegisterTypes()
        {
            // RegisterInstance of a resolved object creates one shared instance right here. Any
            // interface that a concrete type's constructor needs must already be registered above
            // it, so reordering these lines can break resolution.
            Container.RegisterInstance<INavigationService>(Container.Resolve<Prism.Unity.Navigation.UnityPageNavigationService>());

            Container.RegisterInstance(CrossConnectivity.Current);
            Container.RegisterInstance(UserDialogs.Instance);
            Container.RegisterInstance<IJsonService>(Container.Resolve<JsonService>());
            Container.RegisterInstance<IRestService>(Container.Resolve<RestService>());
            Container.RegisterInstance<IDeviceInfoProviderService>(Container.Resolve<DeviceInfoProviderService>());
            Container.RegisterInstance<IVibrationService>(Container.Resolve<VibrationService>());

            // RegisterType without a lifetime manager gives each resolve its own new instance,
            // unlike the shared instances around it.
            Container.RegisterType<IDataTransferService, DataTransferService>();
            Container.RegisterType<ICryptoService, AES128CryptoProviderServices>();
            Container.RegisterInstance<IHashGeneratorService>(Container.Resolve<Sha1HashGeneratorService>());
            Container.RegisterInstance<ISystemModelSwitchService>(Container.Resolve<SystemModelSwitchService>());
	    Container.RegisterInstance<IGpsTrackingService>(Container.Resolve<GpsTrackingService>());

            Container.RegisterInstance<IStorageService>(Container.Resolve<StorageService>());

            Container.RegisterInstance<ICarSystemsSetupsService>(Container.Resolve<CarSystemsSetupsService>());
            Container.RegisterInstance<ISystemManager>(Container.Resolve<SystemManager>());

            Container.RegisterInstance<IAnalyticsService>(Container.Resolve<MobileCenterAnalytics>());
            Container.RegisterInstance<IContactUsService>(Container.Resolve<ContactUsService>());

            Container.RegisterInstance<ILogoutExecutor>(Container.Resolve<LogoutExecutor>());

            // Each page is registered under its type name, which is the key used in the navigation
            // strings such as "IntroView" and "/NavView/PinCodeView".
            Container.RegisterTypeForNavigation<RootView>();
            Container.RegisterTypeForNavigation<AddOrEditSystemView>();
            Container.RegisterTypeForNavigation<PhonesView>();
            Container.RegisterTypeForNavigation<SensorsView>();
            Container.RegisterTypeForNavigation<AppSettingsView>();
            Container.RegisterTypeForNavigation<PinCodeView>();
            Container.RegisterTypeForNavigation<EncryptionKeyInfoView>();
            Container.RegisterTypeForNavigation<IMEIInfoView>();
            Container.RegisterTypeForNavigation<RegistrationView>();

            Container.RegisterTypeForNavigation<HelpGettingStartedView>();
            Container.RegisterTypeForNavigation<HelpKeyView>();
            Container.RegisterTypeForNavigation<HelpAPNView>();
            Container.RegisterTypeForNavigation<HelpGPRSView>();
            Container.RegisterTypeForNavigation<HelpConfigurationMessagesView>();
            Container.RegisterTypeForNavigation<HelpRoamingView>();
            Container.RegisterTypeForNavigation<HelpView>();

            Container.RegisterTypeForNavigation<AppSettingAdditionalChanelView>();
            Container.RegisterTypeForNavigation<AppSettingAutoRunningEngineView>();
            Container.RegisterTypeForNavigation<AppSettingNotificationSettingView>();

            Container.RegisterTypeForNavigation<TrackCalendarPopupView>();
            Container.RegisterTypeForNavigation<NavView>();
            Container.RegisterTypeForNavigation<ContactUsView>();
            Container.RegisterTypeForNavigation<IntroView>();
            Container.RegisterTypeForNavigation<SystemInformationView>();
        }

        protected override void OnStart()
        {
            // Starts App Center with its analytics and crash reporting modules when the app
            // starts.
            AppCenter.Start("android={android-app-secret};ios={ios-app-secret};",
                   typeof(Analytics), typeof(Crashes));
        }

        protected override void OnSleep()
        {
            // Captured before OnAppSleep runs, so it reflects the state before sleep handling.
            _prevServerConnectionWasEstablished = _systemManager.ServerConnectionWasEstablished;
            _systemManager.OnAppSleep();
            _cts = new CancellationTokenSource();
            if (_prevServerConnectionWasEstablished)
            {
                // The token lets OnResume cancel this delayed disconnect if the app returns in
                // time.
                _backgroundDisconnectService.DisconnectAfterDelay(AppConstants.DISCONNECTION_MINUTES_DELAY, _cts.Token);
            }
        }

        protected override async void OnResume()
        {
            // This path runs only if a connection existed before sleep and the disconnect service
            // is no longer running. The pending token is cancelled, and the logout executor is
            // handed the navigation service.
            if (_prevServerConnectionWasEstablished && !_backgroundDisconnectService.IsRunning)
            {
                _cts.Cancel();
                await _logoutExecutor.PerformLogoutAsync(NavigationService, false);
            }
            else
            {
                _cts.Cancel();
                // A SocketException from resuming is swallowed. In this async void handler, an
                // unhandled exception would escape to the synchronization context.
                try
                {
                    _systemManager.OnAppResume();
                }
                catch (SocketException)
                {
                }
            }
        }       

    }
}
