/*
 * Holds the root tab pages' view models and forwards page-switch lifecycle calls to them. The
 * constructor takes the pages from the container, may prepend a map page, and subscribes to root
 * navigation requests. Destroy removes that subscription and destroys each page that supports it.
 * Setting ActivePageIndex tells the old page it was left and the new page it is entered, but only
 * once construction has finished.
 */
using System.Collections.Generic;
using Prism.AppModel;
using Prism.Events;
using Prism.Navigation;
using Prism.Plugin.Popups;
using MagnuM.Resources.Strings;
using MagnuM.Services;
using MagnuM.Services.SystemManager;
using MagnuM.Services.SystemModelSwitch;
using MagnuM.Events;
using MagnuM.Enums;

namespace MagnuM.ViewModels
{
    public class RootViewModel : BaseViewModel, IDestructible
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly INavigationService _navigationService;
        private bool _rootViewModelCreated;

        private readonly IList<BaseViewModel> _pages;
        private int _activePageIndex;

        public RootViewModel(ISystemManager systemManager, ISystemModelSwitchService systemModelSwitchService,
            IEventAggregator eventAggregator, 
            INavigationService navigationService)
        {
            _pages = new List<BaseViewModel>
            {
                App.Resolve<MainViewModel>(),
                App.Resolve<HistoryViewModel>()
            };

            _eventAggregator = eventAggregator;
            _navigationService = navigationService;
            _eventAggregator.GetEvent<RootNavigationNeededEvent>().Subscribe(OnRootNavigationNeededEvent);
            
            //Depending on the equipment we can initialize other pages, for example a map
            if (systemModelSwitchService.GetIsModelFeature(systemManager.ModelSystem,   EModelFeature.Map))
            {
                // Inserting at index 0 moves the main page to index 1, so the index is shifted to
                // keep it selected. _rootViewModelCreated is still false here, so no navigation
                // callbacks fire.
                Pages.Insert(0, App.Resolve<MapViewModel>());
                ActivePageIndex = 1;
            }

            _rootViewModelCreated = true;
        }

        public IList<BaseViewModel> Pages => _pages;

        public int ActivePageIndex
        {
            get => _activePageIndex;
            set
            {
                // The old index is read before SetProperty overwrites the field, so the page being
                // left can still be found.
                var oldIndex = _activePageIndex;
                // SetProperty returns false for an unchanged value, so reselecting the same index
                // sends nothing. Example: moving from 1 to 2 calls OnNavigatedFrom on page 1, then
                // OnNavigatingTo and OnNavigatedTo on page 2 with one shared parameter set.
                if(SetProperty(ref _activePageIndex, value) && _rootViewModelCreated)
                {
                    (Pages[oldIndex] as INavigatedAware)?.OnNavigatedFrom(new NavigationParameters());
                    var navigationParameters = new NavigationParameters();
                    (Pages[value] as INavigatingAware)?.OnNavigatingTo(navigationParameters);
                    (Pages[value] as INavigatedAware)?.OnNavigatedTo(navigationParameters);
                }
            }
        }

        public void Destroy()
        {
            // Removes the subscription made in the constructor before the pages are destroyed.
            _eventAggregator.GetEvent<RootNavigationNeededEvent>().Unsubscribe(OnRootNavigationNeededEvent);
            foreach (var pageViewModel in Pages)
            {
                (pageViewModel as IDestructible)?.Destroy();
            }
        }
        
        /// <summary>
        /// RootNavigationCompletedEvent is published only after NavigateAsync finishes, so
        /// subscribers learn when the requested view is reached.
        /// </summary>
        private async void OnRootNavigationNeededEvent(string viewName)
        {
            await  _navigationService.NavigateAsync(viewName);
            _eventAggregator.GetEvent<RootNavigationCompletedEvent>().Publish();
        }
    }
}
