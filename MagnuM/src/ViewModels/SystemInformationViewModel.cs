/*
 * Shows which system functions are available. The constructor subscribes to the system manager's
 * AvailableSysFunction flags. On each change, the Options list is rebuilt with one entry per enum
 * member, labelled from localized strings and marked enabled when its flag is set. The back
 * command returns to the previous page and is cached after first creation.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using MagnuM.Enums;
using MagnuM.Helpers;
using MagnuM.Models;
using MagnuM.Services.SystemManager;
using MagnuM.Resources;
using Strings = MagnuM.Resources.Strings;
using Prism.Navigation;

namespace MagnuM.ViewModels
{
    public class SystemInformationViewModel : BaseViewModel
    {
        private readonly INavigationService _navigationService;
        private readonly ISystemManager _systemManager;

        private IList<Option> _options;
        private ICommand _BackCommand;

        public SystemInformationViewModel(INavigationService navigationService, ISystemManager systemManager)
        {
            _navigationService = navigationService;
            _systemManager = systemManager;
            // The subscription is made once, here in the constructor.
            Subscribe();
        }

        public IList<Option> Options
        {
            get => _options;
            set => SetProperty(ref _options, value);
        }

        public ICommand BackCommand =>  _BackCommand ?? (_BackCommand = SingleExecutionCommand.FromAsyncFunc(OnBackCommand));

        private void Subscribe()
        {
            _systemManager.WeakSubscribeToExtProperty<EAvailableSysFunction>(nameof(ISystemManager.AvailableSysFunction), OnAvailableSysFunctionChanged, true);
        }

       private  Task OnBackCommand()
       {
           return _navigationService.GoBackAsync();
       }

       private string GetOptionName(EAvailableSysFunction availableSysFunction)
       {
           // Any member not matched below yields an empty name rather than an error.
           string result = "";
           if(availableSysFunction == EAvailableSysFunction.AdditionalChannel_1)
               result = Strings.General.ControlOfAddChanelOne;
            else if(availableSysFunction == EAvailableSysFunction.AdditionalChannel_2)
               result = Strings.General.ControlOfAddChanelTwo;
            else if(availableSysFunction == EAvailableSysFunction.AdditionalChannel_3)
               result = Strings.General.ControlOfAddChanelThree;
            else if(availableSysFunction == EAvailableSysFunction.AlarmControl)
                   result = Strings.General.ControlOfAlarm;
            else if(availableSysFunction == EAvailableSysFunction.BlockEngine)
                   result = Strings.General.BlockEngine;
            else if(availableSysFunction == EAvailableSysFunction.OpenTrunk)
                   result = Strings.General.OpenTrunk;
            else if(availableSysFunction == EAvailableSysFunction.StartEngine)
                   result = Strings.General.StartEngine;
            else if(availableSysFunction == EAvailableSysFunction.StartingPreheater)
                   result = Strings.General.StartingPreheater;
            return result;
       }

       private void OnAvailableSysFunctionChanged(EAvailableSysFunction availableSysFunction)
       {
           var options = new List<Option>();
           // Enum.GetValues returns every defined member in ascending order of value, so the list
           // order follows the enum values, not the order of the checks in GetOptionName.
           var values = Enum.GetValues(typeof(EAvailableSysFunction));
           foreach (EAvailableSysFunction val in values)
           {
               // HasFlag is true only when all bits of val are set in availableSysFunction. A
               // member whose value is 0 always passes. For example, with bits 1 and 2 set (value
               // 3), a member with value 4 is listed as disabled.
               if (availableSysFunction.HasFlag(val))
               {
                   options.Add(new Option(){OptionName = GetOptionName(val), IsEnable = true}); 
               }
               else
               {
                    options.Add(new Option(){OptionName = GetOptionName(val), IsEnable = false}); 
               }
           }
           // A new list is assigned on each change instead of editing the old one, so SetProperty
           // sees a new reference and notifies the view.
           Options = options;
       }
    }
}
