/*
 * Code-behind for a XAML page compiled at build time; it adds no logic.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MagnuM.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HelpGPRSView : BaseContentPage
    {
        public HelpGPRSView()
        {
            // Builds the controls declared in the page's XAML.
            InitializeComponent();
        }
    }
}
