/*
 * Code-behind for the cell shown for options that are not enabled; its constructor only loads the
 * compiled XAML layout.
 */
using MagnuM.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MagnuM.Cells
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class OptionDisableCell : ViewCell 
	{
		#region Init
		public OptionDisableCell()
		{
			InitializeComponent();
		} 
		#endregion
	}
}
