/*
 * Holds the title, image and click command for one entry in a right-side menu.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace MagnuM.ViewModels
{
    public class TestRightMenuViewModel 
    {
        public string Title { get; set; }
        public ImageSource ImageSource { get; set; }
        public ICommand ClickCommand { get; set; }
    }
}
