/*
 * Prompts the user for a rating or opens the app store ratings page.
 */
namespace MagnuM.Services.Rating
{
    public interface IRatingService
    {
        void PromptForRating();
        void OpenRatingsPageInAppStore();
    }
}
