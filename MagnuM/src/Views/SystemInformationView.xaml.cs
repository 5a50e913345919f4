/*
 * Code-behind for a XAML page compiled ahead of time; its constructor only loads the markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MagnuM.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SystemInformationView : BaseContentPage
    {
        public SystemInformationView()
        {
            InitializeComponent();
        }
    }
}
