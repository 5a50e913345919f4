/*
 * Sends a contact message made of a title, an email and a description, and returns a bool.
 */
namespace MagnuM.Services.ContactUs
{
    public interface IContactUsService
    {
        bool SendMessage(string title, string userEmail, string description);
    }
}
