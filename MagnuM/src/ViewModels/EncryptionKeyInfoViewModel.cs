/*
 * Backs an informational page with two actions: CancelCommand returns to the previous page and
 * MoreCommand opens the HelpKeyView page. Both commands are built on the first read of their
 * property and reused from the backing fields afterwards.
 */
using System.Windows.Input;
using MagnuM.Helpers;
using Prism.Navigation;

namespace MagnuM.ViewModels
{
    public class EncryptionKeyInfoViewModel : BaseViewModel
    {
        private INavigationService _navigationService;
        private ICommand _CancelCommand;
        private ICommand _MoreCommand;

        public EncryptionKeyInfoViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        public ICommand CancelCommand => _CancelCommand ??
                                         (_CancelCommand = SingleExecutionCommand.FromAsyncFunc(CancelAsync));

        public ICommand MoreCommand => _MoreCommand ??
                                       (_MoreCommand = SingleExecutionCommand.FromAsyncFunc(MoreAsync));


        private System.Threading.Tasks.Task CancelAsync() => _navigationService.GoBackAsync();

        
        /// <summary>
        /// Opens the same page as the help index's HelpKeyCommand.
        /// </summary>
        private System.Threading.Tasks.Task MoreAsync() => _navigationService.NavigateAsync("HelpKeyView");
    }
}
