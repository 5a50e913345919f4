/*
 * Backs an IMEI info screen. One command goes back and the other navigates to
 * HelpGettingStartedView.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using MagnuM.Helpers;
using Prism.Navigation;

namespace MagnuM.ViewModels
{
    public class IMEIInfoViewModel : BaseViewModel
    {
        INavigationService _navigationService;

        private ICommand _CancelCommand;

        private ICommand _MoreCommand;

        /// <summary>
        /// Each command is built on first read and cached in its field, so bindings reuse one
        /// instance.
        /// </summary>
        public ICommand CancelCommand => _CancelCommand ?? (_CancelCommand = SingleExecutionCommand.FromAsyncFunc(CancelAsync));

        public ICommand MoreCommand => _MoreCommand ?? (_MoreCommand = SingleExecutionCommand.FromAsyncFunc(MoreAsync));

        public IMEIInfoViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        private Task CancelAsync() => _navigationService.GoBackAsync();

        private Task MoreAsync() => _navigationService.NavigateAsync("HelpGettingStartedView");
    }

}
