/*
 * Backs a contact form where the user enters a title, an email address and a message. The send
 * command checks that all three are filled and that the email matches an address pattern, then
 * passes them to the contact service. When a check fails, it shows a localized error alert and
 * sends nothing. The back command returns to the previous page. Both commands are created on first
 * access and reused afterwards.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Acr.UserDialogs;
using MagnuM.Services.ContactUs;
using Prism.Navigation;
using Xamarin.Forms;
using MagnuM.Resources;
using Strings = MagnuM.Resources.Strings;

namespace MagnuM.ViewModels
{
    public class ContactUsViewModel : BaseViewModel
    {
        private readonly IContactUsService _contactUsService;
        private readonly INavigationService _navigationService;
        private readonly IUserDialogs _userDialog;
        private string _TitleMassege;
        private string _UserEmail;
        private string _DescriptionMessage;


        private ICommand _BackCommand;
        private ICommand _SendMessageCommand;

        public ContactUsViewModel(IContactUsService contactUsService, INavigationService navigationService,
            IUserDialogs userDialog)
        {
            _contactUsService = contactUsService;
            _navigationService = navigationService;
            _userDialog = userDialog;
        }

        public string TitleMassege
        {
            get => _TitleMassege;
            set => SetProperty(ref _TitleMassege, value);
        }

        public string UserEmail
        {
            get => _UserEmail;
            set => SetProperty(ref _UserEmail, value);
        }

        public string DescriptionMessage
        {
            get => _DescriptionMessage;
            set => SetProperty(ref _DescriptionMessage, value);
        }

        public ICommand BackCommand => _BackCommand ?? (_BackCommand = new Command(OnBackCommand));
        public ICommand SendMessageCommand =>
            _SendMessageCommand ?? (_SendMessageCommand = new Command(OnSendMessageCommand));

        async void OnBackCommand()
        {
            await _navigationService.GoBackAsync();
        }

        /// <summary>
        /// async void lets the Command call this directly; the Command cannot await it, so
        /// exceptions are not returned to the caller.
        /// </summary>
        async void OnSendMessageCommand()
        {
            // Only null or empty fields are rejected here; a title made of spaces passes this
            // check.
            if (string.IsNullOrEmpty(UserEmail) || string.IsNullOrEmpty(TitleMassege) ||
                string.IsNullOrEmpty(DescriptionMessage))
            {
                await _userDialog.AlertAsync(Strings.General.FillAllEntry, Strings.General.Error, Strings.General.Ok);
                return;
            }

            bool resultEmail =
                System.Text.RegularExpressions.Regex.IsMatch(UserEmail, @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z", RegexOptions.IgnoreCase);
            if (resultEmail)
            {
                // Any return value of SendMessage is ignored, and the fields are left as entered.
                _contactUsService.SendMessage(TitleMassege, UserEmail, DescriptionMessage);
            }
            else
            {
                await _userDialog.AlertAsync(Strings.General.InvalidEmail, Strings.General.Error, Strings.General.Ok);
            }
        }
    }
}
