/*
 * Holds the title, marker color and image shown by one accordion entry.
 */
using Xamarin.Forms;


namespace MagnuM.ViewModels
{
    public class BaseAccordionViewModel : BaseViewModel
    {
        public string Title { get; set; }
        public Color MarkerColor { get; set; }
        public ImageSource ImageSource { get; set; }
    }
}
