// Stand-in for Plugin.Messaging: an e-mail composer that prints and keeps the messages it is given.
using System;
using System.Collections.Generic;

namespace Plugin.Messaging
{
    public interface IEmailMessage
    {
        string To { get; }
        string Subject { get; }
        string Body { get; }
    }

    public static class CrossMessaging
    {
        public static MessagingImplementation Current { get; } = new MessagingImplementation();
    }

    public class MessagingImplementation
    {
        public EmailMessenger EmailMessenger { get; } = new EmailMessenger();
    }

    public class EmailMessenger
    {
        /// <summary>
        /// Every message handed to the composer, oldest first.
        /// </summary>
        public static List<IEmailMessage> Composed { get; } = new List<IEmailMessage>();

        /// <summary>
        /// The stand-in phone always has a mail composer.
        /// </summary>
        public bool CanSendEmail => true;

        public void SendEmail(IEmailMessage email)
        {
            // No mail is sent and no composer opens, unlike the plugin, which opens the platform's
            // mail composer. The message is only printed and added to Composed.
            Console.WriteLine($"E-mail composer: to={email.To} subject={email.Subject} body={email.Body}");
            Composed.Add(email);
        }
    }

    public class EmailMessageBuilder
    {
        private readonly EmailMessage _message = new EmailMessage();

        public EmailMessageBuilder To(string to)
        {
            _message.To = to;
            return this;
        }

        public EmailMessageBuilder Subject(string subject)
        {
            _message.Subject = subject;
            return this;
        }

        public EmailMessageBuilder Body(string body)
        {
            _message.Body = body;
            return this;
        }

        public IEmailMessage Build()
        {
            return _message;
        }

        private class EmailMessage : IEmailMessage
        {
            public string To { get; set; }
            public string Subject { get; set; }
            public string Body { get; set; }
        }
    }
}
