/*
 * Plays a list of SVG frames forward for a set number of loops when activated, then plays backward
 * through the loops it completed when deactivated. The frame to draw comes from GetCurrentFrame.
 * Update is called with the elapsed milliseconds and moves one frame each time one frame's share
 * of the duration has built up. It returns true only when the frame changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace MagnuM.Controls.AnimatedSvgImage.ImageStates
{
	public class SmoothToggleImageState : IImageState
	{
		private readonly IList<Frame> _frames;
		/// <summary>
		/// Integer division of the total duration by the frame count; for example, 400 ms over 3
		/// frames gives 133 ms per frame.
		/// </summary>
		private readonly long _singleFrameAnimationDuration;

		private readonly uint _animationCount;

		private int _currentStateIndex;
		/// <summary>
		/// Counts completed loops. Forward play stops when it reaches _animationCount, and backward
		/// play unwinds it to zero. Activation does not reset it.
		/// </summary>
		private int _currentAnimationCount;

		private int _mainTime;
		private Frame _curFrame;
		private bool _isVisible;
		private bool _isActive;

		public SmoothToggleImageState(IList<Frame> frames, uint animationCount, uint animationDuration)
		{
			if (frames is null)
			{
				throw new ArgumentNullException(nameof(frames));
			}

			if (frames.Count == 0)
			{
				throw new ArgumentException("frames list can't be empty");
			}

			if (animationCount == 0)
			{
				throw new ArgumentException("animationCount can't be nonpositive value");
			}

			if (animationDuration == 0)
			{
				throw new ArgumentException("animationDuration can't be nonpositive value");
			}

			this._frames = frames;
			this._animationCount = animationCount;
			this._singleFrameAnimationDuration = (animationDuration / (long)this._frames.Count);
			this._curFrame = _frames[0];
		}

		public bool IsVisible
		{
			get { return _isVisible; }
			set
			{

			}
		}

		public bool IsActive
		{
			get { return _isActive; }
			// Activating restarts from frame 0 and marks the state visible. Deactivating puts the
			// index one past the last frame, so backward stepping starts at the last frame.
			set
			{
				if (_isActive == value)
				{
					return;
				}

				_isActive = value;
				_mainTime = 0;

				if (_isActive)
				{
					_isVisible = true;
					_currentStateIndex = 0;
					_curFrame = _frames[0];
				}
				else
				{
					_currentStateIndex = _frames.Count;
					_curFrame = _frames[_currentStateIndex - 1];
				}
			}
		}

		/// <summary>
		/// Returns current selected svg.
		/// </summary>
		/// <returns>The current frame.</returns>
		public Frame GetCurrentFrame()
		{
			return _curFrame;
		}

		/// <summary>
		/// Checks that <see cref="_singleFrameAnimationDuration"/> was passed and set side <see cref="_currentStateIndex"/> value if it is true.
		/// </summary>
		/// <returns><c>true</c>, if the imege is updated, <c>false</c> otherwise.</returns>
		/// <param name="milsec">Delta last function call.</param>
		public bool Update(int milsec)
		{
			// _isVisible is set true only by activation, and nothing here clears it, so after the
			// first activation both directions run.
			if (!IsVisible)
			{
				return false;
			}

			if (IsActive)
			{
				_mainTime += milsec;

				// With frames A, B, C, a duration of 300 ms and an animationCount of 2, the steps
				// show A, B, C. The index then wraps to 0 and the loop count becomes 1. After the
				// second loop the count equals 2, and updates return false.
				if (_mainTime < _singleFrameAnimationDuration || _currentAnimationCount == _animationCount)
				{
					return false;
				}
				_mainTime -= (int)_singleFrameAnimationDuration;

				this._curFrame = this._frames[this._currentStateIndex];

				this._currentStateIndex++;

				if (_currentStateIndex == _frames.Count)
				{
					_currentStateIndex = 0;
					_currentAnimationCount++;
				}
			}
			else
			{
				_mainTime += milsec;

				if (_mainTime < _singleFrameAnimationDuration || _currentAnimationCount == 0)
				{
					return false;
				}
				_mainTime -= (int)_singleFrameAnimationDuration;

				// Stepping back from index 3 shows C, B, A. Reaching 0 wraps the index to 3 and
				// lowers the loop count, so playback reverses exactly the loops that were counted.
				this._curFrame = this._frames[this._currentStateIndex - 1];

				_currentStateIndex--;

				if (_currentStateIndex == 0)
				{
					_currentStateIndex = _frames.Count;
					_currentAnimationCount--;
				}
			}

			return true;
		}
	}
}
