// Stand-in for TK.CustomMap's Android start: the map of stubs/Plugins is a plain view, so there is no Google map to set up.
using Android.App;
using Android.OS;

namespace TK.CustomMap.Droid
{
    public static class TKGoogleMaps
    {
        /// <summary>
        /// Does nothing: no map renderer is registered.
        /// </summary>
        public static void Init(Activity activity, Bundle bundle)
        {
        }
    }
}
