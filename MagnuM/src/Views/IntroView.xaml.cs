/*
 * Code-behind for a page whose XAML markup is compiled and loaded at construction.
 */
using Xamarin.Forms.Xaml;

namespace MagnuM.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IntroView : BaseContentPage
    {
        public IntroView()
        {
            InitializeComponent();
        }
    }
}
