/*
 * Base page that applies shared setup to each derived page and forwards lifecycle events to its
 * view model. The constructor enables the iOS safe area, adds top padding, hides the navigation
 * bar, takes the background from the "dark" app resource and lets Prism wire the view model by
 * convention. OnAppearing and OnDisappearing call the matching IPageAction methods when the
 * binding context implements that interface. Each appearance also sends an analytics event.
 */
using MagnuM.Helpers;
using MagnuM.Services;
using MagnuM.Services.Analytics;
using MagnuM.Services.IPageAction;
using Prism.Mvvm;
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Device = Xamarin.Forms.Device;
using NavigationPage = Xamarin.Forms.NavigationPage;

namespace MagnuM.Views
{
    public class BaseContentPage : ContentPage
    {
        public BaseContentPage()
        {
            On<iOS>().SetUseSafeArea(true);
            // OnPlatform returns 20 on iOS and 0 on Android and Windows Phone, so only iOS gets a
            // top inset.
            Padding = new Thickness(0, Device.OnPlatform<int>(20, 0, 0), 0, 0);
            ViewModelLocator.SetAutowireViewModel(this, true);
            NavigationPage.SetHasNavigationBar(this, false);
            BackgroundColor = StyleManager.GetAppResource<Color>("dark");
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (BindingContext is IPageAction)
            {
                var pageAction = BindingContext as IPageAction;
                pageAction.OnAppearing();
                
            }

            // Tracking runs after the view model's OnAppearing, on every appearance.
            TrackEvent();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (BindingContext is IPageAction)
            {
                var pageAction = BindingContext as IPageAction;
                pageAction.OnDisappearing();
                
            }

        }

        private void TrackEvent()
        {
            var name = GetType().ToString();
            if (string.IsNullOrEmpty(name))
            {
                return;
            }

            // The type MagnuM.Views.LoginView yields "UserOpen_Login". Replace removes every
            // "View" in the short type name, not only a trailing one.
            name = "UserOpen_" + name.Substring(name.LastIndexOf('.') + 1).Replace("View", "");
            var analytics = App.Resolve<IAnalyticsService>();
            analytics.TransferCustomEvent(name, null);
        }
    }
}
