/*
 * Stretches the children of a stack layout to fill its parent's width when the standard layout
 * leaves them narrower.
 */
using Xamarin.Forms;
using System.Linq;

namespace MagnuM.Controls
{
    class StackLayoutEx : StackLayout
    {
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            base.LayoutChildren(x, y, width, height);

            var childrenWidth = Children.Sum(t => t.Width) + Spacing * (Children.Count - 1) + Padding.HorizontalThickness;
            var parentWidth = (Parent as View).Width;

            if (childrenWidth < parentWidth)
            {
                // Leftover width is split evenly: a 300-wide parent with two 100-wide children,
                // spacing 10 and no padding gives 210, so each child grows by 45 and the second
                // shifts right by 45.
                var differentSize = (parentWidth - childrenWidth) / Children.Count;
                var shift = 0.0;

                foreach (var child in Children)
                {
                    child.Layout(new Rectangle(child.X + shift, child.Y, child.Width + differentSize, child.Height));
                    shift = shift + differentSize;
                }
            }
        }
    }
}
