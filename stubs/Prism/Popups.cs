// Stand-in for Prism.Plugin.Popups: popup navigation on Rg.Plugins.Popup's stack.
using System.Threading.Tasks;
using Prism.Mvvm;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

namespace Prism.Navigation
{
    public static class PopupExtensions
    {
        public static async Task PushPopupPageAsync(this INavigationService navigationService, string name, NavigationParameters parameters = null, bool animated = true)
        {
            var page = (PopupPage)PageNavigation.CreatePage(name);
            if (page.BindingContext == null)
            {
                ViewModelLocator.SetAutowireViewModel(page, true);
            }
            parameters = PageNavigation.Stamp(parameters, NavigationMode.New);
            PageNavigation.Invoke<INavigatingAware>(page, x => x.OnNavigatingTo(parameters));
            await PopupNavigation.Instance.PushAsync(page, animated);
            PageNavigation.Invoke<INavigatedAware>(page, x => x.OnNavigatedTo(parameters));
        }

        public static async Task PopupGoBackAsync(this INavigationService navigationService, NavigationParameters parameters = null, bool animate = true)
        {
            var stack = PopupNavigation.Instance.PopupStack;
            var page = stack[stack.Count - 1];
            parameters = PageNavigation.Stamp(parameters, NavigationMode.Back);
            await PopupNavigation.Instance.PopAsync(animate);
            PageNavigation.Invoke<INavigatedAware>(page, x => x.OnNavigatedFrom(parameters));
            PageNavigation.Destroy(page);
            PageNavigation.Invoke<INavigatedAware>(stack.Count > 0 ? stack[stack.Count - 1] : PageNavigation.Displayed(), x => x.OnNavigatedTo(parameters));
        }
    }
}
