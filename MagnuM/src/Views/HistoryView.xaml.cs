/*
 * Code-behind whose constructor builds this view's XAML-declared element tree.
 */
using MagnuM.Cells;
using Xamarin.Forms;

namespace MagnuM.Views
{
	public partial class HistoryView : BaseContentView
	{

        public HistoryView()
		{
			InitializeComponent();
		}
	}
}
