/*
 * Fetches a resource by key from the current application's resources and casts it to T.
 */
using Xamarin.Forms;

namespace MagnuM.Helpers
{
    public static class StyleManager
    {
        public const string DefaultButtonStyle = "DefaultButtonStyle";

        public static T GetAppResource<T>(string key)
        {
            return (T) Application.Current.Resources[key];
        }
    }
}
