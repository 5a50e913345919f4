/*
 * Code-behind for a XAML-compiled page based on BaseContentPage, whose constructor only loads the
 * markup.
 */
using MagnuM.ViewModels;
using Xamarin.Forms;
using MagnuM.ViewModels.SupportingViewModels;
using Xamarin.Forms.Xaml;
using MagnuM.Resources.Strings;
using MagnuM.Controls;

namespace MagnuM.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IMEIInfoView : BaseContentPage
    {
        public IMEIInfoView()
        {
            // Builds the controls declared in XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
