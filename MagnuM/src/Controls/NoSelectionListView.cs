/*
 * Resets SelectedItem to null right after any selection, so a tapped row never stays selected.
 */
using Xamarin.Forms;

namespace MagnuM.Controls
{
    public class NoSelectionListView : ListView
    {
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == SelectedItemProperty.PropertyName)
            {
                SelectedItem = null;
            }
        }
    }
}
