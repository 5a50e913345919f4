/*
 * Help page whose XAML is compiled at build time; the constructor loads that markup, then hides
 * the navigation bar.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MagnuM.Views
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class HelpView : BaseContentPage
    {
        #region Initialization
        /// <summary>
        /// Constructor
        /// </summary>
        public HelpView()
        {
            InitializeComponent();
            // Takes effect only when this page is shown inside a NavigationPage.
            NavigationPage.SetHasNavigationBar (this, false);
        }
        #endregion
    }
}
