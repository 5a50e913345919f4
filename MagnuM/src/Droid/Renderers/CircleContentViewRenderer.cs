/*
 * Android renderer for CircleContentView that hides the element's own background and strokes a
 * one-pixel pill outline in the border colour. The colour and screen density are read once when an
 * element attaches, and OnDraw uses those copies.
 */
using Android.Content;
using Android.Graphics;
using MagnuM.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CircleContentView), typeof(MagnuM.Droid.Renderers.CircleContentViewRenderer))]
namespace MagnuM.Droid.Renderers
{
    public class CircleContentViewRenderer : ViewRenderer
    {
        private Xamarin.Forms.Color _color;
        private double _screenCoef;

        public CircleContentViewRenderer(Context context)
            : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<View> e)
        {
            base.OnElementChanged(e);
            if (Element == null)
                return;

            _color = ((CircleContentView)Element).BorderColor;
            // Density converts Forms units to pixels, e.g. 100 units at density 2.0 gives 200 px.
            _screenCoef = Resources.DisplayMetrics.Density;

            // With the background transparent, the stroked outline is the only visible shape.
            Element.BackgroundColor = Xamarin.Forms.Color.Transparent;
        }
        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            if (Element != null)
            {
                var paint = new Paint()
                {
                    Color = _color.ToAndroid(),
                    AntiAlias = true,
                    StrokeWidth = 1
                };
                paint.SetStyle(Paint.Style.Stroke);

                var box = new RectF(0, 0, (float)(Element.Width * _screenCoef), (float)(Element.Height * _screenCoef));
                // A corner radius of half the height turns both ends into semicircles, e.g. a
                // 40-unit-high view at density 3 is a 120 px box with 60 px radii.
                canvas.DrawRoundRect(box, (float)(Element.Height * _screenCoef / 2), (float)(Element.Height * _screenCoef / 2), paint);
            }
        }
    }
}
