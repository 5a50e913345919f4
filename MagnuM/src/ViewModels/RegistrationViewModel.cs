/*
 * Drives the start screen. It offers a demo: pick a system model from an action sheet, connect
 * with a named placeholder car and open RootView. It also offers adding or checking a real system.
 * Whether any system exists, read from ICarSystemsSetupsService, decides both the button label and
 * the target page. Because ButtonTitle has no backing field, OnNavigatingTo raises its change
 * notification so the label is refreshed each time the page is shown.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using MagnuM.Enums;
using MagnuM.Extensions;
using MagnuM.Helpers;
using MagnuM.Objects;
using MagnuM.Services.Analytics;
using MagnuM.Services.SystemManager;
using MagnuM.Services.SystemModelSwitch;
using MagnuM.Services.SystemSetup;
using Prism.Navigation;

namespace MagnuM.ViewModels
{
    public class RegistrationViewModel : BaseViewModel, INavigatingAware
    {
        readonly INavigationService _navigationService;
        readonly IUserDialogs _userDialogs;
        readonly ISystemManager _systemManager;
        readonly ICarSystemsSetupsService _carSystemsSetupsService;
        readonly IAnalyticsService _analyticsService;
        readonly ISystemModelSwitchService _systemModelSwitchService;

        private ICommand _openMainPageCommand;
        private ICommand _openAddSystemPageCommand;

        public ICommand OpenMainPageCommand => _openMainPageCommand ?? (_openMainPageCommand = SingleExecutionCommand.FromAsyncFunc(OnOpenMainPageCommandAsync));
        
        public ICommand OpenAddSystemPageCommand => _openAddSystemPageCommand ?? (_openAddSystemPageCommand = SingleExecutionCommand.FromAsyncFunc(OnOpenAddSystemPageCommandAsync));

        public string ButtonTitle => _carSystemsSetupsService.IsAnySystemAdded ? MagnuM.Resources.Strings.General.CheckSystem : MagnuM.Resources.Strings.General.AddSystem;

        public RegistrationViewModel(
            ICarSystemsSetupsService carSystemsSetupsService,
            ISystemManager systemManager,
            ISystemModelSwitchService systemModelSwitchService,
            IUserDialogs userDialogs,
            INavigationService navigationService,
            IAnalyticsService analyticsService)
        {
            _userDialogs = userDialogs;
            _navigationService = navigationService;
            _systemManager = systemManager;
            _carSystemsSetupsService = carSystemsSetupsService;
            _analyticsService = analyticsService;
            _systemModelSwitchService = systemModelSwitchService;
        }

        private async Task OnOpenMainPageCommandAsync()
        {
            // The sheet lists every EModelSystem name, and the chosen text is compared with the
            // Cancel string to detect cancelling. The same text is later parsed back into the
            // enum.
            var resultString = await _userDialogs.ActionSheetAsync(MagnuM.Resources.Strings.General.Systems, MagnuM.Resources.Strings.General.Cancel, null, null, Enum.GetNames(typeof(EModelSystem)));

            if (resultString != MagnuM.Resources.Strings.General.Cancel)
            {
                // The demo car is named from the localized CarName text, a space and the chosen
                // model name.
                var name = MagnuM.Resources.Strings.General.CarName + " " + resultString;
                var model = StringToEnum.ToEnum<EModelSystem>(resultString);

                // Connecting is awaited before the analytics event and navigation. The absolute
                // "/NavView/RootView" URI then replaces the navigation stack.
                await _systemManager.ConnectAsync(true, new CarInfo {CarName = name}, "", model, resultString);

                _analyticsService.TransferCustomEvent("User_open_demo_" + resultString);

                await _navigationService.NavigateAsync("/NavView/RootView");
            }
        }

        private Task OnOpenAddSystemPageCommandAsync()
        {
            var parameters = new NavigationParameters();
            string pageNavigation;

            // With no systems, the user goes to AddOrEditSystemView in Add mode. Otherwise
            // PinCodeView gets DefaultCarForConnect and prevView "RegistrationView", the same keys
            // AddOrEditSystemViewModel uses when it pushes PinCodeView.
            if (!_carSystemsSetupsService.IsAnySystemAdded)
            {
                parameters.Add("viewMode", EViewMode.Add);
                pageNavigation = "AddOrEditSystemView";
            }
            else
            {
                parameters.Add("car", _carSystemsSetupsService.DefaultCarForConnect);
                parameters.Add("prevView", "RegistrationView");
                pageNavigation = "PinCodeView";
            }

            return _navigationService.NavigateAsync(pageNavigation, parameters);
        }

        /// <summary>
        /// Makes bindings re-read ButtonTitle whenever the page is navigated to, for example after
        /// the last system is deleted and the app returns here.
        /// </summary>
        public void OnNavigatingTo(NavigationParameters parameters)
        {
            RaisePropertyChanged(nameof(ButtonTitle));
        }
    }
}
