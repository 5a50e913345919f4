/*
 * Keeps the view square by setting its requested width to its height whenever they differ.
 */
using Xamarin.Forms;

namespace MagnuM.Controls
{
	public class CircleContentView : RoundedContentView
	{
		public CircleContentView ()
		{
			SizeChanged += (sender, e) => {
				if (Width != Height)
					WidthRequest = Height;
			};
		}
	}
}
