/*
 * Page code-behind with no logic of its own; InitializeComponent builds its compiled XAML layout.
 */
using Xamarin.Forms.Xaml;

namespace MagnuM.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppSettingNotificationSettingView : BaseContentPage
    {
        public AppSettingNotificationSettingView()
        {
            InitializeComponent();
        }
    }
}
