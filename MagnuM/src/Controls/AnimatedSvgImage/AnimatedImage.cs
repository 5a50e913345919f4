using System;
using System.Collections.Generic;
using MagnuM.Controls.AnimatedSvgImage.ImageStates;
using Xamarin.Forms;

namespace MagnuM.Controls.AnimatedSvgImage
{
	public class AnimatedImage : Image
	{
		/// <summary>
		/// The timer starts here and keeps firing every 50 ms; it holds the image only weakly and
		/// stops once the image has been collected.
		/// </summary>
		public AnimatedImage()
		{
			PingUpdates();
		}

		public event Action NeedUpdate;
		public bool IsUpdate { get; set; }

		private IList<IImageState> _Images;

		public IList<IImageState> Images
		{
			get
			{
				return _Images;
			}
			set
			{
				_Images = value;
			}
		}

		private void PingUpdates()
		{
			var image = new WeakReference<AnimatedImage>(this);
			Device.StartTimer(TimeSpan.FromMilliseconds(50), () => image.TryGetTarget(out var target) && target.OnTimerTick());
		}

		bool OnTimerTick()
		{
			CheckUpdate(50);

			return true;
		}

		protected void CheckUpdate(int milsec)
		{
			// Images must be set before the first tick, and a null list throws here.
			foreach (var imageState in Images)
			{
				// Update is called before the OR, so every state advances on each tick even when
				// an earlier one already asked for a redraw.
				IsUpdate = imageState.Update(milsec) || IsUpdate;
			};

			if (IsUpdate)
			{
				// Subscribers to NeedUpdate are notified at most once per tick.
				Update();
				IsUpdate = false;
			}
		}

		public void Update()
		{
			NeedUpdate?.Invoke();
		}
	}
	public class ExtendedButton
	{
		public ExtendedButton()
		{
		}
	}
}
