/*
 * Hooks for a page appearing and disappearing.
 */
namespace MagnuM.Services.IPageAction
{
    public interface IPageAction
    {
        void OnAppearing();
        void OnDisappearing();
    }
}
