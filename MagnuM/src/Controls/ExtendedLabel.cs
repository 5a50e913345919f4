/*
 * Label with an extra LineHeight value, stored as a plain property.
 */
using Xamarin.Forms;

namespace MagnuM.Controls
{
	public class ExtendedLabel : Label
	{
		/// <summary>
		/// This is not a bindable property, so it cannot be a binding target and setting it raises
		/// no property change.
		/// </summary>
		public double LineHeight { get; set; }
	}
}
