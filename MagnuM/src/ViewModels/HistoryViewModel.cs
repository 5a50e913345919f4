/*
 * Keeps the system manager's history messages and exposes them filtered by a selectable message
 * type. A weak subscription replaces the stored list whenever HistoryMessages changes, and
 * HistoryList builds a fresh filtered copy from that stored list on every read. Changing
 * SelectedFilter raises a change for HistoryList so bindings read it again. The filter panel opens
 * only when the current model system has the HasMessageTypes feature.
 */
using MagnuM.Extensions;
using MagnuM.Enums;
using MagnuM.Models;
using MagnuM.Services.SystemManager;
using MagnuM.Services.SystemModelSwitch;
using PropertyChanged;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace MagnuM.ViewModels
{
    public class HistoryViewModel : BaseViewModel
    {
        private readonly ISystemManager _systemManager;
        /// <summary>
        /// Read once in the constructor, so later changes of the manager's model system are not
        /// seen here.
        /// </summary>
        private readonly EModelSystem _modelSystem;
        private readonly ISystemModelSwitchService _systemModelSwitchService;

        public HistoryViewModel(ISystemManager systemManager,
               ISystemModelSwitchService systemModelSwitchService)
        {
            _systemManager = systemManager;
            _modelSystem = _systemManager.ModelSystem;
            _systemModelSwitchService = systemModelSwitchService;

            // A null message set is stored as an empty collection, so the filtering getter never
            // enumerates null.
            _systemManager.WeakSubscribeToExtProperty<IEnumerable<HistoryModel>>(nameof(_systemManager.HistoryMessages), prop => {
                if (prop is null)
                    HistoryList = new ObservableCollection<HistoryModel>();
                else
                    HistoryList = new ObservableCollection<HistoryModel>(prop);
            }, true);
        }


        #region -- Public properties --


        public EHistoryType SelectedFilter
        {
            get => _SelectedFilter;
            set
            {
                if (value == _SelectedFilter)
                    return;

                this.SetProperty(ref _SelectedFilter, value);       
                // HistoryList has no field of its own to change, so its notification is raised
                // here to make bindings re-run the filter.
                RaisePropertyChanged(nameof(HistoryList));
            }
        }

        public ObservableCollection<HistoryModel> HistoryList
        {
            get
            {
                // The result is a new collection each read. Example: with SelectedFilter = All
                // every message passes; with any other value only messages of that exact Type
                // remain.
                return new ObservableCollection<HistoryModel>(_historyList.Where(x => x.Type == SelectedFilter || SelectedFilter == EHistoryType.All));
            }
            set
            {
                SetProperty(ref _historyList, value);
            }
        }


        public ICommand OpenFilterCommand => _openFilterCommand ?? (_openFilterCommand = new Command(OnOpenFilterCommand));
        public ICommand ItemSelectedCommand => _itemSelectedCommand ?? (_itemSelectedCommand = new Command(OnOpenFilterCommand));


        public bool IsShowFilters { get => _IsShowFilters; set => SetProperty(ref _IsShowFilters, value); }
        public float FilterOpacity { get => _FilterOpacity; set => SetProperty(ref _FilterOpacity, value); }


        #endregion

        private void OnOpenFilterCommand()
        {
            // Models without message types never show the filter panel.
            if (!_systemModelSwitchService.GetIsModelFeature(_modelSystem, EModelFeature.HasMessageTypes))
                return;
                     
            IsShowFilters = true;
            FilterOpacity = 1f;
        }

        #region Private variables

        private ObservableCollection<HistoryModel> _historyList = new ObservableCollection<HistoryModel>();

        private bool _IsShowFilters;
        private float _FilterOpacity;

        private EHistoryType _SelectedFilter;

        private ICommand _openFilterCommand;
        private ICommand _itemSelectedCommand;

        #endregion

    }
}
