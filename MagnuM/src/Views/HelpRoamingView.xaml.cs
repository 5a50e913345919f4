/*
 * Page code-behind with no logic beyond loading its layout.
 */
namespace MagnuM.Views {
    
    public partial class HelpRoamingView : BaseContentPage {
        public HelpRoamingView() {
            // Builds the controls declared in the matching XAML markup.
            InitializeComponent();
        }
    }
}
