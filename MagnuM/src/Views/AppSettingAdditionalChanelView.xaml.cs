/*
 * Xamarin.Forms page built on the project's base page; its code only loads the compiled XAML
 * layout.
 */
using MagnuM.ProjConstants;
using MagnuM.Resources.Strings;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MagnuM.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppSettingAdditionalChanelView : Views.BaseContentPage
    {
        public AppSettingAdditionalChanelView ()
		{
			// Builds the controls declared in the page's XAML, which is compiled at build time.
			InitializeComponent ();
		}
    }
}
