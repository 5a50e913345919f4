/*
 * Holds the title and image for one entry in a left-side menu.
 */
using Xamarin.Forms;

namespace MagnuM.ViewModels
{
    public class TestLeftMenuViewModel 
    {
        public string Title { get; set; }
        public ImageSource ImageSource { get; set; }
    }
}
