/*
 * Login request body, where Json.NET writes GrantType as grant_type and the other two fields under
 * their own property names.
 */
using Newtonsoft.Json;

namespace MagnuM.Models.GpsTracking.Requests
{
    public sealed class AuthorizationRequest
    {
        [JsonProperty("grant_type")]
        public string GrantType { get; set; }
        public string Password { get; set; }
        public string Username { get; set; }
    }
}
