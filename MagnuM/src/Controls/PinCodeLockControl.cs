/*
 * Draws a padlock from three stacked images and animates it from a PIN status. Changing
 * IsCorrectPinCode does two things. A converter swaps the small circle image between grey, green
 * and red names, and OnPropertyChanged starts an animation of the hook image. Correct lifts the
 * hook, Incorrect makes it hop twice, and Default returns it to rest.
 */
using System.Threading.Tasks;
using MagnuM.Converters;
using MagnuM.Enums;
using Xamarin.Forms;

namespace MagnuM.Controls
{
	public class PinCodeLockControl : ContentView
	{
		/// <summary>
		/// Each translation step takes 100 ms, so the four-step incorrect hop lasts about 400 ms.
		/// Negative distances move the hook up.
		/// </summary>
		private const int ANIMATION_DURATION = 100;
		private const int CORRECT_STATUS_ANIMATION_DISTANCE = -18;
		private const int INCORRECT_STATUS_ANIMATION_DISTANCE = -5;
		private readonly Image _lockBigCircle;
		private readonly Image _lockHook;

		public static readonly BindableProperty IsCorrectPinCodeProperty =
			BindableProperty.Create (
				propertyName: nameof (IsCorrectPinCode),
				returnType: typeof (EPinCodeStatus),
				declaringType: typeof (PinCodeLockControl),
				defaultValue: EPinCodeStatus.Default
				);

		public EPinCodeStatus IsCorrectPinCode
		{
			get { return (EPinCodeStatus)GetValue (IsCorrectPinCodeProperty); }
			set { SetValue (IsCorrectPinCodeProperty, value); }
		}

		public PinCodeLockControl ()
		{
			// These two image fields are kept so the animations can reach the hook.
			_lockBigCircle = new Image { Source = "lock_big_circle" };
			_lockHook = new Image { Source = "lock_hook" };

			var lockCircle = new Image {
				BindingContext = this
			};
			lockCircle.SetBinding (Image.SourceProperty, nameof (IsCorrectPinCode),
				converter: new PinCodeStatusConverter<string> {
					DefaultValue = "lock_circle",
					CorrectStatusValue = "lock_circle_green",
					IncorrectStatusValue = "lock_circle_red"
				});

			// The hook is added first, so the big circle and the status circle draw above it.
			var grid = new Grid {
				Children =
				{
					_lockHook,
					_lockBigCircle,
					lockCircle
				}
			};

			Content = grid;
		}

		/// <summary>
		/// The property name is compared with the bindable property's name so that only status
		/// changes start an animation.
		/// </summary>
		protected override void OnPropertyChanged (string propertyName = null)
		{
			base.OnPropertyChanged (propertyName);
			if (propertyName == IsCorrectPinCodeProperty.PropertyName) {
				UpdatePinCodeStatus (IsCorrectPinCode);
			}
		}

		/// <summary>
		/// This method is async void, so the setter does not wait for it. A new status can start
		/// its animation while an earlier one is still running.
		/// </summary>
		private async void UpdatePinCodeStatus (EPinCodeStatus status)
		{
			switch (status) {
				case EPinCodeStatus.Correct:
					await AnimationCorrectStatusPinCode ();
					break;
				case EPinCodeStatus.Incorrect:
					await AnimationIncorrectStatusPinCode ();
					break;
				case EPinCodeStatus.Default:
					await AnimationDefaultStatusPinCode ();
					break;
			}
		}

		/// <summary>
		/// Correct: moves the hook up 18 units, where it stays until another status returns it.
		/// </summary>
		private async Task AnimationCorrectStatusPinCode ()
		{
			await _lockHook.TranslateTo (0, CORRECT_STATUS_ANIMATION_DISTANCE, ANIMATION_DURATION);
		}
		/// <summary>
		/// Incorrect: the hook moves up 5 units and back twice, ending at rest at 0.
		/// </summary>
		private async Task AnimationIncorrectStatusPinCode ()
		{
			await _lockHook.TranslateTo (0, INCORRECT_STATUS_ANIMATION_DISTANCE, ANIMATION_DURATION);
			await _lockHook.TranslateTo (0, 0, ANIMATION_DURATION);
			await _lockHook.TranslateTo (0, INCORRECT_STATUS_ANIMATION_DISTANCE, ANIMATION_DURATION);
			await _lockHook.TranslateTo (0, 0, ANIMATION_DURATION);
		}

		/// <summary>
		/// Default: returns the hook to 0 from wherever the last animation left it.
		/// </summary>
		private async Task AnimationDefaultStatusPinCode ()
		{
			await _lockHook.TranslateTo (0, 0, ANIMATION_DURATION);
		}
	}
}
