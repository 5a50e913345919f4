/*
 * Picks a cell for each list item. Option items whose IsEnable is true get OptionAvailableCell,
 * other Options get OptionDisableCell, and non-Option items get null. Both templates are built
 * once in the constructor and reused for every item.
 */
using Xamarin.Forms;
using MagnuM.Models;

namespace MagnuM.Cells
{
	public class OptionTemplateSelector : DataTemplateSelector
	{
		private readonly DataTemplate _optionAvailableCell;
		private readonly DataTemplate _optionDisableCell;

		public OptionTemplateSelector()
		{
			_optionAvailableCell = new DataTemplate(typeof(OptionAvailableCell));
			_optionDisableCell = new DataTemplate(typeof(OptionDisableCell));
		}

		protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
		{
			var option = item as Option;
			if (option == null)
				return null;

			return option.IsEnable ? _optionAvailableCell : _optionDisableCell;
		}
	}
}
