/*
 * Describes one settings record stored through SQLite-net, with saved flags, a PIN, a device id
 * and channel names, plus phone-number properties kept only in memory.
 */
using System;
using SQLite;

namespace MagnuM.Objects
{
    /// <summary>
    /// Single app settings row persisted through SQLite-net.
    /// </summary>
    public class AppSettings
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public bool SavePasswords { get; set; }
        public String SavedCarGUID { get; set; }
        public String PinCode { get; set; }
        public String AddChanel1Name { get; set; }
        public String AddChanel2Name { get; set; }
        public String AddChanel3Name { get; set; }
        public bool IsIntroShowed { get; set; }
        public String DeviceId { set; get; }
        /// <summary>
        /// Ignore keeps this property out of the table, as with the three phone-number properties
        /// below, so SQLite-net neither saves nor reads back their values.
        /// </summary>
        [Ignore]
        public String[] PhoneNumberVoiceNotification { get; set; }
        [Ignore]
        public String[] PhoneNumberSMSNotification { get; set; }
        [Ignore]
        public String[] PhoneNumberCustomerService { get; set; }
        [Ignore]
        public String PhoneNumberGSMChanelNotification { get; set; }

        public AppSettings()
        {
            // -1 marks an unsaved row until the database assigns an Id.
            Id = -1;
        }
    }
}
