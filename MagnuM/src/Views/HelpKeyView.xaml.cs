/*
 * Code-behind for a XAML page, compiled at build time, whose constructor only loads its markup.
 */
using MagnuM.Resources.Strings;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MagnuM.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HelpKeyView : BaseContentPage
    {
        public HelpKeyView()
        {
            // Builds the controls declared in the XAML, so named elements exist only after this
            // call.
            InitializeComponent();
        }
    }
}
