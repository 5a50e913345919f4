/*
 * Handles the intro screen's start button. It records and saves that the intro has been shown. It
 * then opens the PIN code page with the default car when any system is registered, or the
 * registration page otherwise.
 */
using Prism.Navigation;
using System.Threading.Tasks;
using MagnuM.Services.SystemSetup;
using System.Windows.Input;
using System;
using Xamarin.Forms;
using MagnuM.Helpers;

namespace MagnuM.ViewModels
{
    public class IntroViewModel : BaseViewModel
    {
        private readonly INavigationService _navigationService;
        private readonly ICarSystemsSetupsService _carSystemsSetupsService;

        /// <summary>
        /// A new command object is built on every read of this property; it is not cached like the
        /// commands in other view models.
        /// </summary>
        public ICommand StartCommand => SingleExecutionCommand.FromAsyncFunc(OnStartCommandAsync);
      
        public IntroViewModel(INavigationService navigationService, ICarSystemsSetupsService carSystemsSetupsService)
        {
            _navigationService = navigationService;
            _carSystemsSetupsService = carSystemsSetupsService;
        }

        private async Task OnStartCommandAsync()
        {
          // The flag is saved before navigation begins.
          _carSystemsSetupsService.IsIntroShowed = true;
          _carSystemsSetupsService.Save();

          if (_carSystemsSetupsService.IsAnySystemAdded)
          {
              var navParam = new NavigationParameters();
              navParam.Add("car", _carSystemsSetupsService.DefaultCarForConnect);
              // The leading slash makes this an absolute Prism navigation that rebuilds the
              // navigation stack, so going back does not return to the intro.
              await _navigationService.NavigateAsync("/NavView/PinCodeView", navParam);
          }
          else await _navigationService.NavigateAsync("/NavView/RegistrationView");
        }
    
    }
}
