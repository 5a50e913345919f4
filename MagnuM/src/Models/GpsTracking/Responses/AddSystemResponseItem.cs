/*
 * The result of adding one system, given as a result string plus that system's IMEI and Id.
 */
namespace MagnuM.Models.GpsTracking.Responses
{
    public sealed class AddSystemResponseItem
    {
        public string Result { get; set; }
        public SystemInfo System { get; set; }
    }

    public sealed class SystemInfo
    {
        public string IMEI { get; set; }
        public string Id { get; set; }
    }
}
