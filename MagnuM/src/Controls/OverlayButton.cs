/*
 * Button whose Pressed and Released events fire only when OnPressed or OnReleased is called.
 */
using System;
using Xamarin.Forms;

namespace MagnuM.Controls
{
	public class OverlayButton : Button
	{
		public event EventHandler Pressed;
		public event EventHandler Released;

		public virtual void OnPressed ()
		{
			Pressed?.Invoke (this, EventArgs.Empty);
		}

		public virtual void OnReleased ()
		{
			Released?.Invoke (this, EventArgs.Empty);
		}
	}
}
