using System;
namespace MagnuM.Controls.AnimatedSvgImage.ImageStates
{
	/// <summary>
	/// Simple static image state. It hasn't animation at all;
	/// </summary>
	public sealed class SingleFrameImageState : IImageState
	{
		#region Fields
		private readonly Frame _frame;
		private bool _isOldVisibleState;
		#endregion

		#region Constructor
		/// <summary>
		/// Creates new instance of <see cref="SingleFrameImageState"/> with the specified frame.
		/// </summary>
		public SingleFrameImageState(Frame frame)
		{
			if (frame == null)
			{
				throw new ArgumentNullException("frame");
			}

			_frame = frame;
		}
		#endregion

		#region Public properties
		/// <summary>
		/// Visible property. A change of it is reported by <see cref="Update"/>.
		/// </summary>
		public bool IsVisible { get; set; }
		public bool IsActive { get { return IsVisible; } set { IsVisible = value; } }
		#endregion

		#region Public methods
		/// <summary>
		/// Returns the current single frame.
		/// </summary>

		public Frame GetCurrentFrame()
		{
			return _frame;
		}

		/// <summary>
		/// Returns whether this instance needs updation.
		/// </summary>
		public bool Update(int milsec)
		{
			// This returns true exactly once after each change of IsVisible and false on every
			// call in between.
			var result = !_isOldVisibleState.Equals(IsVisible);
			// Both fields start false, so the first call while hidden reports no change.
			_isOldVisibleState = IsVisible;
			return result;
		}
		#endregion
	}
}
