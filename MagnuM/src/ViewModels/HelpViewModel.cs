/*
 * Backs the help index page: a back command plus one command per help topic, each opening that
 * topic's page by name. Every command is built on the first read of its property and cached in its
 * backing field.
 */
using System.Windows.Input;
using MagnuM.Helpers;
using Prism.Navigation;
using Xamarin.Forms;

namespace MagnuM.ViewModels
{
    public class HelpViewModel : BaseViewModel
    {
        private INavigationService _navigationService;
        private ICommand _BackCommand;
        private ICommand _GettingStartedCommand;
        private ICommand _HelpAPNCommand;
        private ICommand _HelpKeyCommand;
        private ICommand _HelpGPRSCommand;
        private ICommand _HelpConfigurationMessagesCommand;
        private ICommand _HelpRoamingCommand;

        public HelpViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        /// <summary>
        /// Back uses SingleExecutionCommand with a Task-returning method, whereas the topic
        /// commands below use a plain Xamarin.Forms Command.
        /// </summary>
        public ICommand BackCommand => _BackCommand ??
                                       (_BackCommand = SingleExecutionCommand.FromAsyncFunc(BackAsync));

        /// <summary>
        /// The topic commands wrap async void handlers, so Execute returns as soon as navigation
        /// starts rather than when the page has opened.
        /// </summary>
        public ICommand GettingStartedCommand => _GettingStartedCommand ??
                                                 (_GettingStartedCommand = new Command(OnGettingStartedCommand));

        public ICommand HelpAPNCommand => _HelpAPNCommand ??
                                          (_HelpAPNCommand = new Command(OnHelpAPNCommand));

        public ICommand HelpKeyCommand => _HelpKeyCommand ??
                                          (_HelpKeyCommand = new Command(OnHelpKeyCommand));

        public ICommand HelpGPRSCommand => _HelpGPRSCommand ??
                                           (_HelpGPRSCommand = new Command(OnHelpGPRSCommand));

        public ICommand HelpConfigurationMessagesCommand => _HelpConfigurationMessagesCommand ?? (_HelpConfigurationMessagesCommand = new Command(OnHelpConfigurationMessagesCommand));

        public ICommand HelpRoamingCommand => _HelpRoamingCommand ??
                                           (_HelpRoamingCommand = new Command(OnHelpRoamingCommand));

        private System.Threading.Tasks.Task BackAsync() => _navigationService.GoBackAsync();

        /// <summary>
        /// Because these handlers are async void, an exception from NavigateAsync is raised on the
        /// synchronization context instead of being returned to the Command that called the
        /// handler.
        /// </summary>
        private async void OnGettingStartedCommand() => await _navigationService.NavigateAsync("HelpGettingStartedView");

        private async void OnHelpAPNCommand() => await _navigationService.NavigateAsync("HelpAPNView");

        private async void OnHelpKeyCommand() => await _navigationService.NavigateAsync("HelpKeyView");

        private async void OnHelpGPRSCommand() => await _navigationService.NavigateAsync("HelpGPRSView");

        private async void OnHelpConfigurationMessagesCommand() => await _navigationService.NavigateAsync("HelpConfigurationMessagesView");

        private async void OnHelpRoamingCommand() => await _navigationService.NavigateAsync("HelpRoamingView");
        
    }
}
