/*
 * Page code-behind that loads its XAML content when constructed and forces a fresh layout pass on
 * every appearance.
 */
using Xamarin.Forms.Xaml;

namespace MagnuM.Views
{
    public partial class PinCodeView : BaseContentPage
    {
        public PinCodeView()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs after base.OnAppearing, so the base page's appearing logic finishes before
            // layout is recomputed.
            ForceLayout();
        }
    }
}
