/*
 * Shows a swipeable intro carousel in which a full-size touch overlay reports finger points and
 * each horizontal drag becomes a signed percentage of the screen width that drives
 * IntroMainView.CompleteAnimation. On release, the drag is animated either on to ±100, with a page
 * index change, or back to 0. The touch handlers and async step loops share CurrentCarouselIndex,
 * CompletedPercentAnimation and _isCompletedAnimation, so a new drag is ignored until the running
 * animation ends. A start button bound to StartCommand is shown and enabled only on page index 4.
 */
using NGraphics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using MagnuM.ProjConstants;
using MagnuM.Resources;
using Strings = MagnuM.Resources.Strings;
using MagnuM.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Point = NGraphics.Point;
using Color = Xamarin.Forms.Color;
using Rectangle = Xamarin.Forms.Rectangle;

namespace MagnuM.Controls
{
    public class IntroCarouselView : AbsoluteLayout
    {
        private GestureBoxViewRecognizer _touchView;

        /// <summary>
        /// Finger position the current drag is measured from; it is reset on touch-down and follows
        /// the finger while drags are blocked.
        /// </summary>
        private Point _startTouchPoint;

        private int _screenWidht;
        private readonly int _screenHeight;

        /// <summary>
        /// Milliseconds awaited between steps of the release animations, so a full 0→100 sweep
        /// takes at least 100 delays, or 50 on Android where each delay does two steps.
        /// </summary>
        private const int ANIMATION_DURATION_PER_PERCENT = 5;

        private int _CurrentCarouselIndex;
        /// <summary>
        /// Signed drag progress in percent of screen width: negative means dragging left toward the
        /// next page, positive means dragging right toward the previous one; the animations keep it
        /// within -100..100.
        /// </summary>
        private double _CompletedPercentAnimation;
        /// <summary>
        /// False while a release animation runs, so touches cannot alter the index or percentage
        /// mid-animation.
        /// </summary>
        private bool _isCompletedAnimation = true;

        private readonly Button _clickBtn;

        private Intro.IntroMainView _mainView;

        /// <summary>
        /// The button's Command is bound to this property, so the command runs when the button on
        /// the last page is tapped.
        /// </summary>
        public static readonly BindableProperty StartCommandProperty =
            BindableProperty.Create(nameof(StartCommand), typeof(ICommand), typeof(IntroCarouselView), null,
                BindingMode.TwoWay);

        public ICommand StartCommand
        {
            get => (ICommand)GetValue(StartCommandProperty);
            set => SetValue(StartCommandProperty, value);
        }

        public IntroCarouselView()
        {
            IsClippedToBounds = true;

            _screenWidht = AppConstants.SCREEN_WIDTH;
            _screenHeight = AppConstants.SCREEN_HEIGHT;

            _touchView = new GestureBoxViewRecognizer();
            _touchView.OnTouchesBegan += OnTouchesBegan;
            _touchView.OnTouchesMoved += OnTouchesMoved;
            _touchView.OnTouchesEnded += OnTouchesEnded;

            CurrentCarouselIndex = 0;

            InitElements();

            // Added after the main view so it lies on top and receives touches over the whole
            // area; only the button, added later, sits above it.
            Children.Add(_touchView, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

            _clickBtn = new Button
            {
                Text = Strings.General.Begin,
                FontSize = 15,
                TextColor = Color.White,
                BackgroundColor = StyleManager.GetAppResource<Color>("greenyBlue"),
                BorderRadius = 20,
                Opacity = 0,
                FontFamily = Styles.FontMyriadProRegular,
                IsEnabled = false
            };
            _clickBtn.SetBinding(Button.CommandProperty, new Binding(nameof(StartCommand), source: this));
            _clickBtn.PropertyChanged += ClickBtn_PropertyChanged;

            // With proportional flags this places the button centered horizontally near the
            // bottom, at 65% of the width and 8% of the height.
            Children.Add(_clickBtn, new Rectangle(0.5, 0.98, 0.65, 0.08),
                AbsoluteLayoutFlags.All);
        }

        public int CurrentCarouselIndex
        {
            get { return _CurrentCarouselIndex; }
            set
            {
                // Values outside 0–5 are dropped silently, so stepping past either end leaves the
                // index unchanged.
                if (value > -1 && value < 6)
                {
                    _CurrentCarouselIndex = value;
                }
            }
        }

        private double CompletedPercentAnimation
        {
            get { return _CompletedPercentAnimation; }
            set
            {
                _CompletedPercentAnimation = value;
            }
        }

        private void InitElements()
        {
            // The main view binds against this carousel, giving it access to StartCommand and
            // other public properties.
            _mainView = new Intro.IntroMainView
            {
                BindingContext = this
            };
            Children.Add(_mainView, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
        }

        /// <summary>
        /// Blocks dragging right on the first page (index 0) and dragging left on the last page
        /// (index 4), so the carousel cannot be pulled past its ends.
        /// </summary>
        private bool ChekIsSideView(Point touchEndedPoint)
        {
            var difX = touchEndedPoint.X - _startTouchPoint.X;
            if (CurrentCarouselIndex == 0 && difX > 0) return false;
            if (CurrentCarouselIndex == 4 && difX < 0) return false;
            return true;
        }


        private void ClickBtn_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == IsEnabledProperty.PropertyName)
            {
                // A bound Command can switch IsEnabled back on when its CanExecute is re-read, so
                // this keeps the button disabled on every page but index 4.
                if (CurrentCarouselIndex != 4 && _clickBtn.IsEnabled)
                {
                    _clickBtn.IsEnabled = false;
                }
            }
        }

        //--touch--

        private void SetCompletedPercentAnimation(Point lastTouchpoint)
        {
            var x = lastTouchpoint.X - _startTouchPoint.X;
            // The horizontal offset is scaled to percent and truncated toward zero; for a 400-wide
            // screen, dragging from x=300 to x=201 gives -99*100/400 = -24.75 → -24, just short of
            // the 25% threshold.
            CompletedPercentAnimation = (int)(x * 100 / _screenWidht);
        }

        private void SetCarouselIndex(Point lastTouchpoint)
        {
            // A leftward drag (negative percent) advances to the next page, and a rightward drag
            // goes back one.
            if (CompletedPercentAnimation < 0)
            {
                ++CurrentCarouselIndex;
            }
            else
            {
                --CurrentCarouselIndex;
            }

            if (CurrentCarouselIndex == 4)
            {
                _clickBtn.IsEnabled = true;
                _clickBtn.Opacity = 1;
            }
            else
            {
                // The button is hidden only when fully visible, so moves between middle pages
                // don't touch it.
                if (_clickBtn.Opacity == 1)
                {
                    _clickBtn.Opacity = 0;
                    _clickBtn.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Steps the percentage one unit at a time toward +100 or -100, matching the drag's sign,
        /// and redraws the main view at each step; only the ±25% release paths reach it, so 0 never
        /// occurs here.
        /// </summary>
        private async Task CompleteAnimationToFinishPosition()
        {
            if (CompletedPercentAnimation > 0)
            {
                while (CompletedPercentAnimation < 100)
                {
                    await Task.Delay(ANIMATION_DURATION_PER_PERCENT);
                    CompletedPercentAnimation = CompletedPercentAnimation + 1;

                    CompletedPercentAnimation = CompletedPercentAnimation > 100 ? 100 : CompletedPercentAnimation;

                    _mainView.CompleteAnimation(CurrentCarouselIndex, CompletedPercentAnimation, true);

                    // Android does a second step per delay, so the same sweep finishes in about
                    // half the delays.
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        CompletedPercentAnimation = CompletedPercentAnimation + 1;
                        CompletedPercentAnimation = CompletedPercentAnimation > 100 ? 100 : CompletedPercentAnimation;
                        _mainView.CompleteAnimation(CurrentCarouselIndex, CompletedPercentAnimation, true);
                    }
                }
            }
            else
            {
                while (CompletedPercentAnimation > -100)
                {
                    await Task.Delay(ANIMATION_DURATION_PER_PERCENT);
                    CompletedPercentAnimation = CompletedPercentAnimation - 1;
                    CompletedPercentAnimation = CompletedPercentAnimation < -100 ? -100 : CompletedPercentAnimation;

                    _mainView.CompleteAnimation(CurrentCarouselIndex, CompletedPercentAnimation, true);

                    if (Device.RuntimePlatform == Device.Android)
                    {
                        CompletedPercentAnimation = CompletedPercentAnimation - 1;
                        CompletedPercentAnimation = CompletedPercentAnimation < -100 ? -100 : CompletedPercentAnimation;
                        _mainView.CompleteAnimation(CurrentCarouselIndex, CompletedPercentAnimation, true);
                    }
                }
            }

            // Draws the final ±100 frame once more after the loop exits.
            _mainView.CompleteAnimation(CurrentCarouselIndex, CompletedPercentAnimation, true);
        }

        /// <summary>
        /// Steps the percentage back to 0 from either side, forwarding isNeedMoveCircle to every
        /// CompleteAnimation call; after a page change it is called with false, otherwise with the
        /// default true.
        /// </summary>
        private async Task CompleteAnimationToDefaultPosition(bool isNeedMoveCircle = true)
        {
            if (CompletedPercentAnimation > 0)
            {
                while (CompletedPercentAnimation > 0)
                {
                    await Task.Delay(ANIMATION_DURATION_PER_PERCENT);
                    CompletedPercentAnimation = CompletedPercentAnimation - 1;
                    CompletedPercentAnimation = CompletedPercentAnimation < 0 ? 0 : CompletedPercentAnimation;

                    _mainView.CompleteAnimation(CurrentCarouselIndex, CompletedPercentAnimation, isNeedMoveCircle);

                    if (Device.RuntimePlatform == Device.Android)
                    {
                        CompletedPercentAnimation = CompletedPercentAnimation - 1;
                        CompletedPercentAnimation = CompletedPercentAnimation < 0 ? 0 : CompletedPercentAnimation;

                        _mainView.CompleteAnimation(CurrentCarouselIndex, CompletedPercentAnimation, isNeedMoveCircle);
                    }
                }
            }
            else
            {
                while (CompletedPercentAnimation < 0)
                {
                    await Task.Delay(ANIMATION_DURATION_PER_PERCENT);
                    CompletedPercentAnimation = CompletedPercentAnimation + 1;
                    CompletedPercentAnimation = CompletedPercentAnimation > 0 ? 0 : CompletedPercentAnimation;

                    _mainView.CompleteAnimation(CurrentCarouselIndex, CompletedPercentAnimation, isNeedMoveCircle);

                    if (Device.RuntimePlatform == Device.Android)
                    {
                        CompletedPercentAnimation = CompletedPercentAnimation + 1;
                        CompletedPercentAnimation = CompletedPercentAnimation > 0 ? 0 : CompletedPercentAnimation;

                        _mainView.CompleteAnimation(CurrentCarouselIndex, CompletedPercentAnimation, isNeedMoveCircle);
                    }
                }
            }
        }

        private void OnTouchesBegan(object sender, IEnumerable<Point> e)
        {
            // An empty point list yields the default point at the origin.
            _startTouchPoint = e.FirstOrDefault();
        }

        private void OnTouchesMoved(object sender, IEnumerable<Point> e)
        {
            var moveTouchPoint = e.FirstOrDefault();

            // While an animation runs, or at a blocked end page, the start point is moved with the
            // finger, so a later drag is measured from where the block ended, not from touch-down.
            if (!_isCompletedAnimation || !ChekIsSideView(moveTouchPoint))
            {
                _startTouchPoint = e.FirstOrDefault();
                return;
            }

            SetCompletedPercentAnimation(moveTouchPoint);

            _mainView.CompleteAnimation(CurrentCarouselIndex, CompletedPercentAnimation, true);
        }

        private async void OnTouchesEnded(object sender, IEnumerable<Point> e)
        {
            var touchEndedPoint = e.FirstOrDefault();

            if (!_isCompletedAnimation || !ChekIsSideView(touchEndedPoint)) return;
            // Set before the first await so touches arriving during the animation are rejected.
            _isCompletedAnimation = false;

            // A release past 25% in either direction completes the page turn; for a 400-wide
            // screen this means a drag of at least 100 units.
            if (CompletedPercentAnimation >= 25)
            {
                // The order matters: the view animates to ±100 under the old index, the index then
                // changes, and the view animates from ±100 back to 0 under the new index.
                await CompleteAnimationToFinishPosition();
                SetCarouselIndex(touchEndedPoint);
                await CompleteAnimationToDefaultPosition(false);
            }
            else if (CompletedPercentAnimation <= -25)
            {
                await CompleteAnimationToFinishPosition();
                SetCarouselIndex(touchEndedPoint);
                await CompleteAnimationToDefaultPosition(false);
            }
            else
            {
                // A shorter drag snaps back to 0 with the page unchanged; a tap without movement
                // reaches this branch with the percentage already 0, so neither loop runs.
                await CompleteAnimationToDefaultPosition();
            }
            // Re-enabled only after every awaited step completes, which lets the next gesture
            // begin.
            _isCompletedAnimation = true;
        }
    }

    /// <summary>
    /// Plain BoxView that turns calls to its virtual Touches methods into events, passing the point
    /// list through unchanged; the carousel places it over its content to capture drags.
    /// </summary>
    public class GestureBoxViewRecognizer : BoxView
    {
        public event EventHandler<IEnumerable<Point>> OnTouchesBegan;

        public event EventHandler<IEnumerable<Point>> OnTouchesMoved;

        public event EventHandler<IEnumerable<Point>> OnTouchesEnded;

        public event EventHandler<IEnumerable<Point>> OnTouchesCancelled;

        public virtual void TouchesBegan(IEnumerable<Point> e)
        {
            OnTouchesBegan?.Invoke(this, e);
        }

        public virtual void TouchesMoved(IEnumerable<Point> e)
        {
            OnTouchesMoved?.Invoke(this, e);
        }

        public virtual void TouchesEnded(IEnumerable<Point> e)
        {
            OnTouchesEnded?.Invoke(this, e);
        }

        public virtual void TouchesCancelled(IEnumerable<Point> e)
        {
            OnTouchesCancelled?.Invoke(this, e);
        }
    }
}
