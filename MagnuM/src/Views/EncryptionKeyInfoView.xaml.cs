/*
 * Code-behind for a build-time-compiled XAML page that only loads its declared markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MagnuM.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EncryptionKeyInfoView : BaseContentPage
    {
        public EncryptionKeyInfoView()
        {
            // Creates the controls declared in XAML, which stay unset until this runs.
            InitializeComponent();
        }
    }
}
