/*
 * Login response as read by Json.NET, where expires_in and access_token map to ExpiresIn and
 * AccessToken. Error holds a nested object carrying a single error string.
 */
using Newtonsoft.Json;

namespace MagnuM.Models.GpsTracking.Responses
{
    public sealed class AuthorizationResponse
    {
        [JsonProperty("expires_in")]
        public long ExpiresIn { get; set; }
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }
        public AuthorizationError Error { get; set; }
    }

    public sealed class AuthorizationError
    {
        public string Error { get; set; }
    }
}
