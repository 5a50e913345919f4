// Stand-in for CarouselView.FormsPlugin's Android renderer: the carousel of stubs/Plugins shows its page as a plain view.
namespace CarouselView.FormsPlugin.Android
{
    public class CarouselViewRenderer
    {
        /// <summary>
        /// Does nothing: no native renderer is registered.
        /// </summary>
        public static void Init()
        {
        }
    }
}
