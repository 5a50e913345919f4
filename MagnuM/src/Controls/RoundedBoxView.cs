/*
 * A BoxView with a CircleDiameter property that sets its width and height requests together. The
 * setter raises a property change, and the overridden handler reacts to it.
 */
using Xamarin.Forms;

namespace MagnuM.Controls
{
    public class RoundedBoxView : BoxView
    {
        private double _CircleDiameter;
        public double CircleDiameter
        {
            get { return _CircleDiameter; }
            set { 
                _CircleDiameter = value;
                OnPropertyChanged(nameof(CircleDiameter));
            }
        }

        /// <summary>
        /// Runs the base handler first, then resizes only for CircleDiameter changes.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName is nameof(CircleDiameter))
            {
                // Both requests get the same value, so the box stays square; a diameter of 10
                // gives 10 by 10.
                HeightRequest = WidthRequest = CircleDiameter;
            }
        }
    }
}
