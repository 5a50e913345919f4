/*
 * Composes a support email from a title and description through the platform email messenger,
 * logging the inputs as an analytics event first, and reports whether the device could send email
 * at all.
 */
using System.Collections.Generic;
using MagnuM.Services.Analytics;
using Plugin.Messaging;

namespace MagnuM.Services.ContactUs
{
    public class ContactUsService : IContactUsService
    {
        private const string SupportEmail = "support@mailhost.example";

        public bool SendMessage(string title, string userEmail, string description)
        {
            var emailMessenger = CrossMessaging.Current.EmailMessenger;

            if (emailMessenger.CanSendEmail)
            {
                var analyticsService = App.Resolve<IAnalyticsService>();
                var param = new Dictionary<string, string>
                {
                    {"Title", title},
                    {"UserEmail", userEmail},
                    {"Description", description}
                };
                // The user's address is recorded only in this event; the message built below
                // carries just the title and description.
                analyticsService.TransferCustomEvent("User_send_email", param);

                var emailMessage = new EmailMessageBuilder()
                    .To(SupportEmail)
                    .Subject(title)
                    .Body(description)
                    .Build();

                emailMessenger.SendEmail(emailMessage);

                return true;
            }

            // With email unavailable, no event is logged and no message is built.
            return false;
        }
    }
}
