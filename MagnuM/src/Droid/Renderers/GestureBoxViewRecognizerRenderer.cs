/*
 * Android renderer for GestureBoxViewRecognizer that forwards Down, Move, Up and Cancel touch
 * events to the element's matching Touches methods. It scales pixel coordinates into the element's
 * units first. Any other action, or a missing element, leaves the event unhandled.
 */
using Android.Content;
using Android.Views;
using MagnuM.Controls;
using NGraphics;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(GestureBoxViewRecognizer), typeof(MagnuM.Droid.Renderers.GestureBoxViewRecognizerRenderer))]
namespace MagnuM.Droid.Renderers
{
    public class GestureBoxViewRecognizerRenderer : BoxRenderer
    {
        public GestureBoxViewRecognizerRenderer(Context context)
            : base(context)
        {
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            var nCtrl = (GestureBoxViewRecognizer)Element;
            // The ratio is element width in Forms units over native width in pixels, e.g. 200 /
            // 600 = 1/3, so x 300 px becomes 100. Without an element the ratio is 0.
            var correction = (nCtrl?.Width ?? 0) / Width;

            // Only the first pointer is read, and Y is scaled by the same width-based ratio.
            var xfPoints = new Point[] { new Point(e.GetX() * correction, e.GetY() * correction) };

            bool processed = false;

            switch (e.Action)
            {
                case MotionEventActions.Down:
                    if (nCtrl != null)
                    {
                        nCtrl.TouchesBegan(xfPoints);
                        processed = true;
                    }
                    break;

                case MotionEventActions.Move:
                    if (nCtrl != null)
                    {
                        nCtrl.TouchesMoved(xfPoints);
                        processed = true;
                    }
                    break;

                case MotionEventActions.Up:
                    if (nCtrl != null)
                    {
                        nCtrl.TouchesEnded(xfPoints);
                        processed = true;
                    }
                    break;

                case MotionEventActions.Cancel:
                    if (nCtrl != null)
                    {
                        nCtrl.TouchesCancelled(xfPoints);
                        processed = true;
                    }
                    break;
            }

            // Returning false on Down tells Android this view does not want the gesture, so the
            // rest of that gesture's events are not delivered to it.
            return processed;
        }
    }
}
