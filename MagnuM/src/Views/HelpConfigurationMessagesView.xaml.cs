/*
 * Builds this page's XAML-declared layout on construction and adds no behaviour of its own.
 */
namespace MagnuM.Views
{
	public partial class HelpConfigurationMessagesView : BaseContentPage
	{
		public HelpConfigurationMessagesView ()
		{
			InitializeComponent();
		}
	}
}
