/*
 * Defines a help page whose content comes entirely from its XAML markup.
 */
namespace MagnuM.Views
{
    public partial class HelpAPNView : BaseContentPage
    {
        public HelpAPNView()
        {
            InitializeComponent();
        }
    }
}
