/*
 * Holds three display names, one per additional channel, as plain settable strings.
 */
namespace MagnuM.Models
{
    public class AdditionalChannelNames
    {
        public string FirstAdditionalChannel { get; set; }
        public string SecondAdditionalChannel { get; set; }
        public string ThirdAdditionalChannel { get; set; }
    }
}
