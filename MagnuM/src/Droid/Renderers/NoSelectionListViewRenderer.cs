/*
 * Android renderer for NoSelectionListView that removes visible selection and separators each time
 * an element attaches. It makes the native selector, cache hint and background transparent, and
 * hides the separators through the Forms element.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using MagnuM.Controls;
using MagnuM.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AColor = Android.Graphics.Color;
using AListView = Android.Widget.ListView;

[assembly: ExportRenderer(typeof(NoSelectionListView), typeof(NoSelectionListViewRenderer))]
namespace MagnuM.Droid.Renderers
{
    public class NoSelectionListViewRenderer : ListViewRenderer
    {
        public NoSelectionListViewRenderer(Context context)
            : base(context)
        {
        }

        AListView MyControl
        {
            get { return Control; }
        }
        NoSelectionListView MyListView
        {
            get { return Element as NoSelectionListView; }
        }
        protected override void OnElementChanged(ElementChangedEventArgs<ListView> e)
        {
            base.OnElementChanged(e);
            UpdateListView();
        }

        private void UpdateListView()
        {
            // This return covers a detached renderer or any element that is not a
            // NoSelectionListView, so the native control is not touched.
            if (MyListView == null)
                return;
#pragma warning disable 618 // Suppress 'obsolete' warning: independent of OS version, setting this is harmless.
            // A transparent selector means pressed or selected rows show no highlight.
            MyControl.Selector = new ColorDrawable(Xamarin.Forms.Color.Transparent.ToAndroid());

            MyControl.DrawingCacheBackgroundColor = AColor.Transparent;
            // A transparent cache hint keeps Android from filling rows with a solid colour while
            // scrolling.
            MyControl.CacheColorHint = AColor.Transparent;
            MyControl.SetBackgroundColor(AColor.Transparent);
#pragma warning restore 618

            // Setting these on the Forms element lets them flow through the normal Forms property
            // updates.
            MyListView.SeparatorColor = Xamarin.Forms.Color.Transparent;
            MyListView.SeparatorVisibility = Xamarin.Forms.SeparatorVisibility.None;
        }
    }
}
