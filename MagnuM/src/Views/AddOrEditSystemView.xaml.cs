/*
 * Page code-behind that grows a spacer while the secret key entry has focus, scrolls the page
 * down, and collapses the spacer when focus leaves.
 */
using System.Threading.Tasks;
using MagnuM.Resources.Strings;
using Xamarin.Forms;

namespace MagnuM.Views
{
    public partial class AddOrEditSystemView : BaseContentPage
    {
        public AddOrEditSystemView()
        {
            InitializeComponent();

            entrySecretKey.Focused += async (sender, e) =>
            {
                boxView.HeightRequest = 300;

                await Scroll();
            };

            entrySecretKey.Unfocused += (sender, e) => { boxView.HeightRequest = 0; };
        }

        Task Scroll()
        {
            // The target is relative to the current offset, so each focus scrolls another 100
            // units further down, with animation.
            return scroll.ScrollToAsync(0, scroll.ScrollY + 100, true);
        }
    }
}
