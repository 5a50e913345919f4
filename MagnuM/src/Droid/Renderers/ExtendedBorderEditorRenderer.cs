/*
 * Android renderer for ExtendedBorderEditor that makes the native edit box transparent, pads it,
 * and swaps its text cursor drawable. When HasBorder is set, it also strokes a rounded rectangle
 * in BorderColor on every Draw. The element captured in OnElementChanged is what Draw reads.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using MagnuM.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AColor = Android.Graphics.Color;

[assembly: ExportRenderer(typeof(ExtendedBorderEditor), typeof(MagnuM.Droid.Renderers.ExtendedBorderEditorRenderer))]
namespace MagnuM.Droid.Renderers
{
    /// <summary>
    ///   This is a custom renderer designed to stop the text 
    ///   in the <see cref="Editor"/> from stopping before the
    ///   bottom border.
    /// </summary>
    public class ExtendedBorderEditorRenderer : EditorRenderer
    {
        /// <summary>
        /// Stays null when the attached element is not an ExtendedBorderEditor, and then Draw skips
        /// the border.
        /// </summary>
        private ExtendedBorderEditor element;
        /// <summary>
        /// A single Paint is reused by every Draw, and its colour is reset on each call.
        /// </summary>
        Paint paint = new Paint();

        public ExtendedBorderEditorRenderer(Context context) : base(context)
        {

        }
        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                element = e.NewElement as ExtendedBorderEditor;
            }

            if (Control == null)
                return;

            // Replacing the native background also removes its default underline, so only the
            // custom border shows.
            Control.SetBackgroundColor(AColor.Transparent);
            if (Control != null)
            {
                // Padding is in pixels: left 10, top 20, right 0, bottom 25.
                Control.SetPadding(10, 20, 0, 25);
            }

            // Below API 29 TextView has no public cursor drawable setter. The private field
            // mCursorDrawableRes is written through JNI with the editor_cursor drawable's id instead.
            if (Build.VERSION.SdkInt < BuildVersionCodes.Q)
            {
                IntPtr textViewClass = JNIEnv.FindClass(typeof(Android.Widget.TextView));
                IntPtr mCursorDrawableResProperty = JNIEnv.GetFieldID(textViewClass, "mCursorDrawableRes", "I");
                JNIEnv.SetField(Control.Handle, mCursorDrawableResProperty, Resource.Drawable.editor_cursor);
            }
            else
            {
                // From API 29 the public setter is used, with resource id 0 rather than
                // editor_cursor.
                Control.SetTextCursorDrawable(0);
            }
        }

        public override void Draw(Canvas canvas)
        {
            // The border is drawn after the base content, so it sits on top of the text.
            base.Draw(canvas);
            if (element == null)
                return;

            if (!element.HasBorder)
                return;

            float height = Height;
            float width = Width;
            int radius = 4;
            // With the default centre pivot, PivotX minus half the width is 0, e.g. width 300 and
            // pivot 150 give left 0 and right 300.
            float left = (PivotX - width / 2);
            float up = (PivotY - height / 2);
            float right = (left + Width);
            float bottom = (up + height);
            // The 4 dp radius becomes pixels, e.g. 10 px at density 2.5.
            float cornerRadius = Context.ToPixels(radius);
            Path path = new Path();
            // Straight edges are joined by quadratic curves, and each curve uses its corner point
            // as the control point.
            path.MoveTo(left + cornerRadius, up);
            path.LineTo(right - cornerRadius, up);
            path.QuadTo(right, up, right, up + cornerRadius);
            path.LineTo(right, bottom - cornerRadius);
            path.QuadTo(right, bottom, right - cornerRadius, bottom);
            path.LineTo(left + cornerRadius, bottom);
            path.QuadTo(left, bottom, left, bottom - cornerRadius);
            path.LineTo(left, up + cornerRadius);
            path.QuadTo(left, up, left + cornerRadius, up);
            path.Close();
            var borderColor = element.BorderColor.ToAndroid();
            // The colour is copied from the element on every draw, so BorderColor changes show at
            // the next redraw.
            paint.SetARGB((int)borderColor.A, (int)borderColor.R, (int)borderColor.G, (int)borderColor.B);
            paint.StrokeWidth = 2;
            paint.SetStyle(Paint.Style.Stroke);
            canvas.DrawPath(path, paint);
        }
    }
}
