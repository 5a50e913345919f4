/*
 * Code-behind for a list cell whose layout comes from compiled XAML; its constructor only loads
 * that layout.
 */
using MagnuM.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MagnuM.Cells
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class OptionAvailableCell : ViewCell 
	{
		#region Init
		public OptionAvailableCell()
		{
			InitializeComponent();
		} 
		#endregion
	}
}
