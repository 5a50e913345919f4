/*
 * Response giving one system, a From and To pair, and an array of hour values.
 */
namespace MagnuM.Models.GpsTracking.Responses
{
    public sealed class GetActiveDaysResponse
    {
        public string System { get; set; }
        public long From { get; set; }
        public long To { get; set; }
        public long[] Hours { get; set; }
    }
}
