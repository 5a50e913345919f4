/*
 * Code-behind for a page whose XAML is compiled at build time; the constructor only loads that
 * markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MagnuM.Resources.Strings;

namespace MagnuM.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HelpGettingStartedView : BaseContentPage
    {
        public HelpGettingStartedView()
        {
            // Builds the controls declared in the paired XAML, so it must run before they are
            // used.
            InitializeComponent();
        }
    }
}
