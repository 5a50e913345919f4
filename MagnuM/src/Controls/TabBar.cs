/*
 * Defines a padded NControl button that stores its selection state in its content's opacity, full
 * when selected and half when not, and becomes selected on any touch; an empty indicator view sits
 * alongside.
 */
using System.Collections.Generic;
using NControl.Abstractions;
using NGraphics;
using Xamarin.Forms;
using Point = NGraphics.Point;

namespace MagnuM.Controls
{
    public class TabBarButton : NControlView
    {
        public bool IsSelected
        {
            get
            {
                // Selection is read from opacity, so only an exact 1 counts; any other opacity set
                // elsewhere reads as unselected.
                return Content.Opacity == 1;
            }
            set 
            { 
                if(value)
                {
                    Content.Opacity = 1d;
                }
                else
                    Content.Opacity = 0.5d;

            }
        }

        public TabBarButton() : base()
        {
            this.Padding = new Thickness(5, 5, 5, 5);
        }

        public override bool TouchesBegan(IEnumerable<Point> points)
        {
            base.TouchesBegan(points);

            this.IsSelected = true;

            return false;
        }
    }

    public class TabBarIndicator : View
    {
        public TabBarIndicator()
        {
        }
    }
}
