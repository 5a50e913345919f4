/*
 * Registration response with a message plus any errors, each naming a code, the field concerned
 * and a resource.
 */
namespace MagnuM.Models.GpsTracking.Responses
{
    public sealed class RegistrationResponse
    {
        public string Message { get; set; }
        public RegistrationError[] Errors { get; set; }
    }

    public sealed class RegistrationError
    {
        public string Code { get; set; }
        public string Field { get; set; }
        public string Resource { get; set; }
    }
}
