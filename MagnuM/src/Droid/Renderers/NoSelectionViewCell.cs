using Android.Content;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using System;
using MagnuM.Droid.Renderers;

[assembly: ExportRenderer(typeof(MagnuM.Controls.NoSelectionViewCell), typeof(NoSelectionViewCell))]
namespace MagnuM.Droid.Renderers
{
    /// <summary>
    /// Cell renderer that suppresses the native selected look of list cells.
    /// </summary>
    public class NoSelectionViewCell : ViewCellRenderer
    {
        protected override Android.Views.View GetCellCore(Cell item, Android.Views.View convertView, ViewGroup parent, Context context)
        {
            var cell = base.GetCellCore(item, convertView, parent, context);
            // Cells are recycled through convertView, so selection and clickability are reset
            // every time a cell is handed out.
            cell.Selected = false;
            cell.Clickable = false;
            // Setting a click listener makes an Android view clickable again. The cell then takes
            // the tap itself instead of the list. A recycled cell already has it, so it is not added twice.
            cell.Click -= Cell_Click;
            cell.Click += Cell_Click;
            return cell;
        }

        /// <summary>
        /// Does nothing. Its only effect is that a click listener is present on the cell.
        /// </summary>
        static void Cell_Click(object sender, EventArgs e)
        {

        }
    }
}
