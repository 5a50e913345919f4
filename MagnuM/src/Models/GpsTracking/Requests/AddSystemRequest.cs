/*
 * Request body carrying a command string and an array of IMEIs.
 */
namespace MagnuM.Models.GpsTracking.Requests
{
    public sealed class AddSystemRequest
    {
        public string Cmd { get; set; }
        public string[] Imeis { get; set; }
    }
}
