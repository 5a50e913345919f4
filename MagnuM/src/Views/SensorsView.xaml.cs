/*
 * Code-behind for a page whose layout and bindings come from its XAML markup.
 */
namespace MagnuM.Views
{
	public partial class SensorsView : BaseContentPage
	{
        public SensorsView()
        {
            // Builds the XAML-declared controls; named elements are null until this runs.
            InitializeComponent();
        }
	}
}
