/*
 * Logs the user out in a fixed order: it announces the logout, disconnects the system and
 * optionally clears the stored pin code. It then navigates to pin entry if any car system is still
 * added, or to registration otherwise.
 */
using System.Threading.Tasks;
using Prism.Events;
using Prism.Navigation;
using MagnuM.Events;
using MagnuM.Services.SystemManager;
using MagnuM.Services.SystemSetup;

namespace MagnuM.Executors.Logout
{
	public sealed class LogoutExecutor : ILogoutExecutor
	{
		private readonly ISystemManager _systemManager;
		private readonly ICarSystemsSetupsService _carSystemsSetupsService;
		private readonly IEventAggregator _eventAggregator;

		public LogoutExecutor(ISystemManager systemManager, ICarSystemsSetupsService carSystemsSetupsService, IEventAggregator eventAggregator)
		{
			_systemManager = systemManager;
			_carSystemsSetupsService = carSystemsSetupsService;
			_eventAggregator = eventAggregator;
		}

		public Task PerformLogoutAsync(INavigationService navigationService, bool needResetPinCode = true)
		{
			_eventAggregator.GetEvent<LogoutPerformedEvent>().Publish();
			_systemManager.Disconnect();

			// Demo sessions keep the saved pin code; other sessions clear it unless the caller
			// passes false.
			if (!_systemManager.IsDemo && needResetPinCode)
			{
				_carSystemsSetupsService.PinCode = null;
				_carSystemsSetupsService.Save();
			}

			if (_carSystemsSetupsService.IsAnySystemAdded)
			{
				var navigationParams = new NavigationParameters();
				navigationParams.Add("car", _carSystemsSetupsService.DefaultCarForConnect);
				// The leading slash makes Prism reset the navigation stack, so the user cannot go
				// back into the logged-in pages.
				return navigationService.NavigateAsync("/NavView/PinCodeView", navigationParams);
			}
			else
			{
				return navigationService.NavigateAsync("/NavView/RegistrationView");
			}
		}
	}
}
