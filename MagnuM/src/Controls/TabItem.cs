/*
 * Holds two views, ButtonView and View, as plain settable properties.
 */
using Xamarin.Forms;

namespace MagnuM.Controls
{
    public class TabItem
    {
        public View ButtonView{get;set;}

        public View View{get;set;}
    }
}
