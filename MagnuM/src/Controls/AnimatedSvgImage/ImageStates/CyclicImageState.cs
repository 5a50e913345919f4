using System;
using System.Collections.Generic;
using System.Linq;
namespace MagnuM.Controls.AnimatedSvgImage.ImageStates
{
	/// <summary>
	/// This state cycles through its frames while visible. It resets the cycle when it becomes visible.
	/// </summary>

	public sealed class CyclicImageState : IImageState
	{
		/// <summary>
		/// The constructor guarantees at least one frame and a duration of at least 1.
		/// </summary>
		private readonly IList<Frame> _frames;
		private readonly long _singleFrameAnimationDuration;

		private int _currentStateIndex;
		private int _mainTime;
		private bool _isVisible;

		public CyclicImageState(IList<Frame> frames, uint animationDuration)
		{
			if (frames is null)
			{
				throw new ArgumentNullException(nameof(frames));
			}

			if (frames.Count == 0)
			{
				throw new ArgumentException("frames list can't be empty");
			}

			if (animationDuration == 0)
			{
				throw new ArgumentException("animationDuration can't be nonpositive value");
			}

			this._frames = frames;
			// Integer division applies, so 1000 ms over 4 frames gives 250 ms per frame, and 3 ms
			// over 4 frames gives 0, which lets every Update advance a frame.
			this._singleFrameAnimationDuration = (animationDuration / (long)this._frames.Count);
		}

		public bool IsVisible
		{
			get { return _isVisible; }
			set
			{
				if (_isVisible == value)
				{
					return;
				}

				_isVisible = value;

				// Becoming visible restarts the cycle from frame 0.
				if (_isVisible)
				{
					_currentStateIndex = 0;
					_mainTime = 0;
				}
			}
		}

		public bool IsActive
		{
			get { return IsVisible; }
			set
			{
				IsVisible = value;
			}
		}

		/// <summary>
		/// Returns current selected svg.
		/// </summary>
		/// <returns>The current frame.</returns>
		public Frame GetCurrentFrame()
		{
			return _frames[_currentStateIndex];
		}

		/// <summary>
		/// Checks that <see cref="_singleFrameAnimationDuration"/> was passed and set side <see cref="_currentStateIndex"/> value if it is true.
		/// </summary>
		/// <returns><c>true</c>, if the imege is updated, <c>false</c> otherwise.</returns>
		/// <param name="milsec">Delta last function call.</param>
		public bool Update(int milsec)
		{
			// A hidden state never advances and never asks for a redraw.
			if (!IsVisible)
			{
				return false;
			}

			_mainTime += milsec;
			if (_mainTime < _singleFrameAnimationDuration)
			{
				return false;
			}
			_mainTime -= (int)_singleFrameAnimationDuration;

			_currentStateIndex++;
			// The index wraps, so 3 frames run 0, 1, 2, 0 and so on.
			_currentStateIndex %= _frames.Count;

			return true;
		}
	}
}
