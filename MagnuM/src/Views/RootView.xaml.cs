using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MagnuM.Helpers;
using CarouselView.FormsPlugin.Abstractions;

namespace MagnuM.Views
{
    public class RootView : BaseContentPage
	{
		public RootView ()
		{
            BackgroundColor = StyleManager.GetAppResource<Color>("dark");

            var pages = new CarouselViewControl()
            {
                ItemTemplate = new RootPagesTemplateSelector()
            };
            // Pages and active index bind by name to the binding context, so the carousel shows
            // that list and the page position follows the property.
            pages.SetBinding(CarouselViewControl.ItemsSourceProperty, "Pages");
            pages.SetBinding(CarouselViewControl.PositionProperty, "ActivePageIndex");
            Content = pages;
        }
	}
}
