/*
 * Code-behind for a page deriving from BaseContentPage; its constructor only loads the compiled
 * XAML markup.
 */
using MagnuM.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MagnuM.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactUsView : BaseContentPage
    {
        public ContactUsView()
        {
            InitializeComponent();
        }
    }
}
