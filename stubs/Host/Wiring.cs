// Stand-in for MainActivity's wiring: the app, its platform registrations, and the screen parts of the other stand-ins.
using System.Collections.Generic;
using System.Linq;
using Acr.UserDialogs;
using CarouselView.FormsPlugin.Abstractions;
using MagnuM.Droid.Services.Backgrounding;
using MagnuM.ProjConstants;
using MagnuM.Services.Backgrounding;
using MagnuM.Services.SystemManager;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using Prism.Navigation;
using Prism.Unity;
using Rg.Plugins.Popup.Services;
using TK.CustomMap;
using TK.CustomMap.Overlays;
using Unity;
using Xamarin.Forms;

namespace MagnuM.Host
{
    public sealed partial class Phone
    {
        private sealed class PlatformInitializer : IPlatformInitializer
        {
            public void RegisterTypes(IUnityContainer container)
            {
                container.RegisterInstance<IBackgroundDisconnectService>(container.Resolve<AndroidBackgroundDisconnectService>());
            }
        }

        private static Application CreateApp()
        {
            AppConstants.SCREEN_WIDTH = Platform.Width;
            AppConstants.SCREEN_HEIGHT = Platform.Height;
            return new App(new PlatformInitializer());
        }

        private static void StopApp() => App.Resolve<ISystemManager>().Disconnect();

        /// <summary>
        /// A new phone: no popups or dialogs left from the last one, network on.
        /// </summary>
        private static void ResetStandIns()
        {
            while (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                PopupNavigation.Instance.PopAsync(false);
            }
            foreach (OpenDialog dialog in UserDialogs.Open)
            {
                dialog.Answer(dialog.Buttons.Last());
            }
            CrossConnectivity.SetConnectionTypes(ConnectionType.WiFi);
        }

        private static IEnumerable<Page> Popups() => PopupNavigation.Instance.PopupStack;

        private static int ToastCount() => UserDialogs.Toasts.Count;

        private static void Network(bool on) => CrossConnectivity.SetConnectionTypes(on ? new[] { ConnectionType.WiFi } : new ConnectionType[0]);

        private static async void GoBack(Page page, bool popup)
        {
            if (popup)
            {
                await PageNavigation.ServiceFor(page).PopupGoBackAsync();
            }
            else
            {
                await PageNavigation.ServiceFor(page).GoBackAsync();
            }
        }

        private bool SwipeCarousel(int step)
        {
            CarouselViewControl carousel = _shown.OfType<CarouselViewControl>().FirstOrDefault();
            if (carousel == null)
            {
                return false;
            }
            // A real swipe drags the carousel with an animation; here Position jumps one step at
            // once and stays between the first and the last item.
            carousel.Position = System.Math.Clamp(carousel.Position + step, 0, System.Math.Max(carousel.ItemsSource?.Cast<object>().Count() - 1 ?? 0, 0));
            return true;
        }

        private bool WalkStandIn(Element element, int depth)
        {
            if (!(element is TKCustomMap map))
            {
                return false;
            }
            // A tap on the map is a double tap: it zooms in one step on the same centre.
            Add(depth, "map", map.MapType.ToString(), map, map.MapRegion == null ? null : (System.Action)(() =>
                map.MapRegion = new MapSpan(map.MapRegion.Center, map.MapRegion.LatitudeDegrees / 2, map.MapRegion.LongitudeDegrees / 2)));
            // Every pin is listed, including pins outside the current map region, which a phone
            // would not show on screen.
            foreach (TKCustomMapPin pin in map.Pins ?? Enumerable.Empty<TKCustomMapPin>())
            {
                Add(depth + 1, "pin", $"{ImageName(pin.Image)} {pin.Title} {pin.Subtitle} ({pin.Position.Latitude:0.#####}, {pin.Position.Longitude:0.#####})".Trim(), pin,
                    () => map.PinSelectedCommand?.Execute(pin));
            }
            foreach (TKPolyline line in map.Polylines ?? Enumerable.Empty<TKPolyline>())
            {
                Add(depth + 1, "polyline", $"{line.LineCoordinates?.Count ?? 0} points");
            }
            return true;
        }

        private void AddDialogs()
        {
            foreach (OpenDialog dialog in UserDialogs.Open)
            {
                Add(-1, null, "-- dialog: " + string.Join(": ", new[] { dialog.Title, dialog.Message }.Where(t => !string.IsNullOrEmpty(t))));
                foreach (string button in dialog.Buttons)
                {
                    Add(0, "dialog", button, dialog, () => dialog.Answer(button));
                }
            }
            if (UserDialogs.LoadingText != null)
            {
                Add(-1, "loading", "-- loading: " + UserDialogs.LoadingText);
            }
            // Real toasts vanish after a short time; here every toast past _toastBase stays
            // listed.
            foreach (string toast in UserDialogs.Toasts.Skip(_toastBase))
            {
                Add(-1, null, "-- toast: " + toast);
            }
        }
    }
}
