/*
 * Android renderer for ExtendedSwitch that colours the switch from the app's ToggleOnColor and
 * ToggleOffColor resources. When an element attaches, the track is tinted by the toggle state. On
 * API 23 and later, the thumb and button also get a state-based tint list. After that, only
 * IsToggled changes re-tint the track, while the tint lists follow the control's state on their
 * own.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using MagnuM.Controls;
using MagnuM.Helpers;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using XColor = Xamarin.Forms.Color;

[assembly: ExportRenderer(typeof(ExtendedSwitch), typeof(MagnuM.Droid.Renderers.ExtendedSwitchRenderer))]
namespace MagnuM.Droid.Renderers
{
    public class ExtendedSwitchRenderer : SwitchRenderer
    {
        public ExtendedSwitchRenderer(Context context)
            : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Switch> e)
        {
            base.OnElementChanged(e);

            UpdateState();
        }
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // Other property changes leave the track tint as it is.
            if (e.PropertyName == "IsToggled")
                UpdateColorFilter();
        }

        /// <summary>
        /// Multiplies the track drawable by the on or off colour, depending on IsToggled. Without an
        /// ExtendedSwitch element (detached) the off colour is used.
        /// </summary>
        private void UpdateColorFilter()
        {

            // This initial value is always overwritten by one of the branches below.
            var trackdrawableColor = StyleManager.GetAppResource<Xamarin.Forms.Color>("ToggleOffColor").ToAndroid();

            var ourControl = Element as ExtendedSwitch;
            if (ourControl?.IsToggled == true)
            {
                trackdrawableColor = StyleManager.GetAppResource<Xamarin.Forms.Color>("ToggleOnColor").ToAndroid();
            }
            else
            {
                trackdrawableColor = StyleManager.GetAppResource<Xamarin.Forms.Color>("ToggleOffColor").ToAndroid();
            }

            // Multiply scales each track pixel channel by the colour, e.g. channel 255 times
            // 128/255 gives 128, so a white track takes the exact colour.
            Control.TrackDrawable.SetColorFilter(trackdrawableColor, PorterDuff.Mode.Multiply);

        }

        private void UpdateState()
        {
            UpdateColorFilter();
            if (Build.VERSION.SdkInt > BuildVersionCodes.LollipopMr1)
            {
                // Android picks the first matching state set: checked gives the on colour,
                // disabled gives the off colour, and the empty set matches everything else. A
                // checked but disabled switch therefore shows the on colour.
                ColorStateList states = new ColorStateList(new[]
                {
                    new[] { Android.Resource.Attribute.StateChecked },
                    new [] {-Android.Resource.Attribute.StateEnabled},
                    new int[0]
                },

                new int[] 
                {
                    StyleManager.GetAppResource<XColor>("ToggleOnColor").ToAndroid(),
                    StyleManager.GetAppResource<XColor>("ToggleOffColor").ToAndroid(),
                    StyleManager.GetAppResource<XColor>("ToggleOffColor").ToAndroid()
                });

                Control.ButtonTintList = states;
                Control.ThumbTintList = states;
            }
        }
    }
}
