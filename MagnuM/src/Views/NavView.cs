/*
 * Navigation page that takes its background colour from the app's "dark" resource and shows white
 * bar text.
 */
using MagnuM.Helpers;
using Xamarin.Forms;

namespace MagnuM.Views
{
    public class NavView : NavigationPage
    {
        public NavView()
        {
            BackgroundColor = StyleManager.GetAppResource<Color>("dark");
            SetValue(BarTextColorProperty, Color.White);
        }
    }
}
