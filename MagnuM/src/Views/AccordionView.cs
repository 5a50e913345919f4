using System;
using Xamarin.Forms;

namespace MagnuM.Views
{
    public class AccordionView : ContentView
    {
        public event Action<AccordionView> NeedUpdate;

        /// <summary>
        /// Lets a subclass tell its container to relayout after a height change.
        /// </summary>
        protected void OnNeedUpdate()
        {
            NeedUpdate?.Invoke(this);
        }
    }
}
