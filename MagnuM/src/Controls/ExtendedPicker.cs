/*
 * Adds no behavior to Picker; its constructor is empty.
 */
using Xamarin.Forms;

namespace MagnuM.Controls
{
    public class ExtendedPicker : Picker
    {
        public ExtendedPicker()
        {
            
        }
    }
}
