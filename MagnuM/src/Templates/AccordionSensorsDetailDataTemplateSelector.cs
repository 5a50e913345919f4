/*
 * Builds a SensorsDetailView template for SensorDetailViewModel items whose sensor count is One,
 * Two or Three. It passes the count, units, rounding digits and hidden flag to the view's
 * constructor. Other items and other counts get null.
 */
using Xamarin.Forms;
using MagnuM.Controls;
using MagnuM.Views;
using MagnuM.Enums;
using MagnuM.ViewModels;

namespace MagnuM.Templates
{
    public class AccordionSensorsDetailDataTemplateSelector : DataTemplateSelector
    {
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var viewModel = item as SensorDetailViewModel;
            if (viewModel is null) return null;

            var type = viewModel.SensorSettingsCount;
            switch (type)
            {
                case EAccordionElementCount.One:
                case EAccordionElementCount.Two:
                case EAccordionElementCount.Three:
                    // The lambda reads viewModel's properties each time the template creates a
                    // view, so it uses their values at that moment.
                    return new DataTemplate(() => {
                        return new SensorsDetailView(viewModel.SensorSettingsCount,
                                                     viewModel.SensorUnits,
                                                     viewModel.RoundDigitsNumber,
                                                     viewModel.IsHiddenContent);
                    });
                default:
                    break;
            }

            return null;
        }
    }
}
