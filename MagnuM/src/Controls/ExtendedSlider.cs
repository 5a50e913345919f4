/*
 * Subclasses Slider without adding members or changing its behavior.
 */
using Xamarin.Forms;

namespace MagnuM.Controls
{
    public class ExtendedSlider : Slider
    {
        public ExtendedSlider()
        {
        }
    }
}
