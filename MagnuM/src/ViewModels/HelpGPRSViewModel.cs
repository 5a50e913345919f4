/*
 * Backs a help page with one action, returning to the previous page. BackCommand is built from
 * GoBackAsync the first time it is read and kept in its backing field from then on.
 */
using System.Windows.Input;
using MagnuM.Helpers;
using Prism.Navigation;

namespace MagnuM.ViewModels
{
    public class HelpGPRSViewModel : BaseViewModel
    {
        private INavigationService _navigationService;
        private ICommand _BackCommand;

        public HelpGPRSViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;
        }
        
        public ICommand BackCommand => _BackCommand ??
                                       (_BackCommand = SingleExecutionCommand.FromAsyncFunc(BackAsync));

        private System.Threading.Tasks.Task BackAsync() =>
            _navigationService.GoBackAsync();
    }
}
