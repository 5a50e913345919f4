using Xamarin.Forms;

namespace MagnuM.Controls
{
    /// <summary>
    /// A cell drawn without selection highlight by its platform renderer.
    /// </summary>
    public class NoSelectionViewCell : ViewCell
    {
    }
}
