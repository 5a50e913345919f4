/*
 * Shows and edits the alarm system's notification phone numbers as a list of accordion groups, and
 * writes them back when the page is left. The constructor asks the model switch service whether
 * the current model has the SystemApiV2 feature. That flag decides which groups InitPhones builds
 * and which properties Subscribe listens to. Values arriving from the system manager are copied
 * into groups by position, with PHONE_GROUP_TUPLES turning a property name into a list index.
 * OnNavigatedFrom walks the same positions back into one dictionary for SavePhonesAsync, so list
 * order and tuple indexes must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Plugin.Messaging;
using MagnuM.Interfaces;
using MagnuM.Services.SystemManager;
using MagnuM.Services.SystemModelSwitch;
using MagnuM.Services.SystemManager.Operations;
using MagnuM.Resources.Strings;
using MagnuM.Models;
using MagnuM.Helpers;
using MagnuM.Enums;

namespace MagnuM.ViewModels
{
    public class PhonesViewModel : BaseViewModel, INavigatedAware
    {
        /// <summary>
        /// Maps each system-manager property name to its group's index in PhonesItems: voice 0, SMS
        /// 1, customer service 2, GSM channel 3. UpdatePhoneGroupState and OnNavigatedFrom both
        /// rely on it, so the byte must match the order in which InitPhones adds groups.
        /// </summary>
        private static readonly Tuple<string, byte>[] PHONE_GROUP_TUPLES =
        {
            new Tuple<string, byte>(nameof(ISystemManager.PhoneNumberVoiceNotification), 0),
            new Tuple<string, byte>(nameof(ISystemManager.PhoneNumberSMSNotification), 1),
            new Tuple<string, byte>(nameof(ISystemManager.PhoneNumberCustomerService), 2),
            new Tuple<string, byte>(nameof(ISystemManager.PhoneNumberGSMChanelNotification), 3)
        };

        private readonly ISystemManager _systemManager;

        private readonly INavigationService _navigationService;

        private readonly ISystemModelSwitchService _systemModelSwitchService;
            
        /// <summary>
        /// Holds three groups for API v2 models and four otherwise; index 3 exists only in the
        /// latter case.
        /// </summary>
        private IList<PhonesDetailViewModel> _phonesItems;

        private ICommand _backCommand;



        public PhonesViewModel(ISystemModelSwitchService systemModelSwitchService, INavigationService navigationService, ISystemManager systemManager)
        {
            _systemManager = systemManager;
            _navigationService = navigationService;
            _systemModelSwitchService = systemModelSwitchService;

            var modelSystem = _systemManager.GetProperty<EModelSystem>(nameof(ISystemManager.ModelSystem));
            var isApiV2 = _systemModelSwitchService.GetIsModelFeature(modelSystem, EModelFeature.SystemApiV2);

            // The subscription handlers index into PhonesItems, so the list is built before
            // subscribing.
            InitPhones(isApiV2);
            Subscribe(isApiV2);
        }

        public IList<PhonesDetailViewModel> PhonesItems
        {
            get { return _phonesItems; }
            set
            {
                _phonesItems = value;
                RaisePropertyChanged(nameof(PhonesItems));
            }
        }

        public ICommand BackCommand
        {
            get { return _backCommand ?? (_backCommand = new Command(OnBackCommand)); }
        }

        #region INavigatedAware implementation

        public void OnNavigatedTo(NavigationParameters parameters)
        {
            
        }

        /// <summary>
        /// Builds one entry per group, keyed by property name. Groups 0–2 send three numbers each,
        /// and group 3 sends only FirstTelephone. With API v2 only three keys are sent, and the
        /// customer-service entry still carries three values even though its PhonesCount is One.
        /// </summary>
        public async void OnNavigatedFrom(NavigationParameters parameters)
        {
            IDictionary<string, string[]> parametersUpdate = new Dictionary<string, string[]>();
            try
            {
                var itemsCount = PhonesItems.Count;
                var currentItem = 0;

                while (currentItem < itemsCount)
                {
                    var phoneGroup = PhonesItems[currentItem];
                    // Index 3 is the GSM-channel group, which holds a single string rather than an
                    // array.
                    if (currentItem == 3)
                    {
                        parametersUpdate.Add(nameof(_systemManager.PhoneNumberGSMChanelNotification),
                            new string[] { phoneGroup.FirstTelephone });
                    }
                    else
                    {
                        // First throws if no tuple has this index; like any other failure in the
                        // loop, that lands in the catch below.
                        parametersUpdate.Add(PHONE_GROUP_TUPLES.First(x => x.Item2 == currentItem).Item1,
                            new string[] { phoneGroup.FirstTelephone, phoneGroup.SecondTelephone, phoneGroup.ThirdTelephone });
                    }
                    currentItem++;
                }

            }
            catch ( Exception  )
            {
                // Any failure while collecting is replaced by this exception, and the save below
                // is then not reached.
                throw new Exception("Check order of the phones!");
            }

            await _systemManager.SavePhonesAsync(parametersUpdate);
        }

        #endregion


        #region Private helpers
        private async void OnBackCommand()
        {
            await _navigationService.GoBackAsync();
        }

        /// <summary>
        /// Voice and SMS groups always come first, with three numbers each. API v2 adds only a
        /// one-number customer-service group, while other models get a three-number
        /// customer-service group and a one-number GSM-channel group.
        /// </summary>
        private void InitPhones(bool isApiV2)
        {
            var list = new List<PhonesDetailViewModel>
            {
                new PhonesDetailViewModel
                    {
                        PhonesCount = EAccordionElementCount.Three,
                        Title = General.TelephonesVoiceAlert,
                        MarkerColor = StyleManager.GetAppResource<Color>("sunYellow"),
                        ImageSource = "phones_voice"
                    },

                new PhonesDetailViewModel
                    {
                        PhonesCount = EAccordionElementCount.Three,
                        Title = General.TelephonesSMSAlert,
                        MarkerColor = StyleManager.GetAppResource<Color>("greenyBlue"),
                        ImageSource = "phones_sms"
                    }
            };

            // Assigning through the property raises the change notification once; the later Add
            // calls modify the same List and raise none.
            PhonesItems = list;

            if (isApiV2)
            {
                PhonesItems.Add(new PhonesDetailViewModel
                {
                    PhonesCount = EAccordionElementCount.One,
                    Title = General.TelephonesCustomerService,
                    MarkerColor = StyleManager.GetAppResource<Color>("algaeGreen"),
                    ImageSource = "phones_service"
                });
            }
            else
            {
                PhonesItems.Add(new PhonesDetailViewModel
                {
                    PhonesCount = EAccordionElementCount.Three,
                    Title = General.TelephonesCustomerService,
                    MarkerColor = StyleManager.GetAppResource<Color>("algaeGreen"),
                    ImageSource = "phones_service"
                });

                PhonesItems.Add(new PhonesDetailViewModel
                {
                    PhonesCount = EAccordionElementCount.One,
                    Title = General.TelephonesGSMChanel,
                    MarkerColor = StyleManager.GetAppResource<Color>("tomato"),
                    ImageSource = "phones_gsm"
                });
            }
        }

        /// <summary>
        /// The three array-valued groups are subscribed on every model. The GSM-channel property is
        /// a single string and is subscribed only for non-API-v2 models, which is exactly when
        /// index 3 exists.
        /// </summary>
        private void Subscribe(bool isApiV2)
        {
            _systemManager.WeakSubscribeToExtProperty<string[]>(nameof(ISystemManager.PhoneNumberVoiceNotification), prop =>
            {
                UpdatePhoneGroupState(nameof(ISystemManager.PhoneNumberVoiceNotification), prop);
            }, true);

            _systemManager.WeakSubscribeToExtProperty<string[]>(nameof(ISystemManager.PhoneNumberSMSNotification), prop =>
            {
                UpdatePhoneGroupState(nameof(ISystemManager.PhoneNumberSMSNotification), prop);
            }, true);

            _systemManager.WeakSubscribeToExtProperty<string[]>(nameof(ISystemManager.PhoneNumberCustomerService), prop =>
            {
                UpdatePhoneGroupState(nameof(ISystemManager.PhoneNumberCustomerService), prop);
            }, true);

            if (!isApiV2)
            {
                _systemManager.WeakSubscribeToExtProperty<string>(nameof(ISystemManager.PhoneNumberGSMChanelNotification), prop =>
                {
                    UpdateGSMChanelNotificationState(prop);
                }, true);
            }
        }

        /// <summary>
        /// Finds the group by name, e.g. PhoneNumberSMSNotification gives index 1, then copies the
        /// first three elements. A null array is ignored; otherwise the array needs at least three
        /// elements.
        /// </summary>
        private void UpdatePhoneGroupState(string phoneGroupName, string[] phoneGroup )
        {
            if (phoneGroup == null) return;

            var phoneGroupInfo = PhonesItems[PHONE_GROUP_TUPLES.First(x => x.Item1 == phoneGroupName).Item2];
            phoneGroupInfo.FirstTelephone  = phoneGroup[0];
            phoneGroupInfo.SecondTelephone = phoneGroup[1];
            phoneGroupInfo.ThirdTelephone  = phoneGroup[2];
        }

        /// <summary>
        /// Writes only into index 3, which exists because this handler is registered for non-API-v2
        /// models only; null is ignored.
        /// </summary>
        void UpdateGSMChanelNotificationState(string phoneNumberGSMChanelNotification)
        {
            if( phoneNumberGSMChanelNotification != null)
                PhonesItems[3].FirstTelephone = phoneNumberGSMChanelNotification;
        }

        #endregion
    }
}
