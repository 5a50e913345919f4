/*
 * Page code-behind whose XAML layout is compiled at build time and built by the constructor.
 */
using Xamarin.Forms.Xaml;

namespace MagnuM.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppSettingAutoRunningEngineView : BaseContentPage
    {
        public AppSettingAutoRunningEngineView()
        {
            InitializeComponent();
        }
    }
}
