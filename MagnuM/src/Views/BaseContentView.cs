using Xamarin.Forms;

namespace MagnuM.Views
{
    /// <summary>
    /// Empty subclass of ContentView, so shared behavior added here reaches every view deriving
    /// from it.
    /// </summary>
    public class BaseContentView : ContentView
    { }
}
