/*
 * Request body holding the username and password for registration.
 */
namespace MagnuM.Models.GpsTracking.Requests
{
    public sealed class RegistrationRequest
    {
        public string Username { get; set; }
        public string Password { get; set; }
    }
}
