/*
 * Code-behind for a XAML view compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MagnuM.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppSettingsView
    {
        public AppSettingsView()
        {
            // Builds the XAML-declared controls; named elements stay null before this.
            InitializeComponent();
        }
    }
}
