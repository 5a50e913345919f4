/*
 * Code-behind for a page whose layout and bindings come from its XAML markup.
 */
namespace MagnuM.Views
{
	public partial class PhonesView : BaseContentPage
	{
        public PhonesView()
        {
            // Builds the XAML-declared controls; named elements are null until this runs.
            InitializeComponent();
        }
	}
}
