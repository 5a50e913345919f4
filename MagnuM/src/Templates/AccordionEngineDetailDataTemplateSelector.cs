/*
 * Selects the accordion detail template from the bound item's runtime type, and returns null for
 * any item that is not exactly an EngineDetailViewModel.
 */
using Xamarin.Forms;
using MagnuM.Controls;
using MagnuM.Views;
using MagnuM.ViewModels;

namespace MagnuM.Templates
{
    /// <summary>
    /// Always uses EngineDetailView for an EngineDetailViewModel, fixing the hidden flag when the
    /// template is chosen.
    /// </summary>
    public class AccordionEngineDetailDataTemplateSelector : DataTemplateSelector
    {
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // A null item leaves itemType null, so no type matches and no template is built.
            var itemType = item?.GetType();
            DataTemplate template = null;
            // This compares exact types, so a subclass of the view model gets no template.
            if (itemType == typeof(EngineDetailViewModel))
            {
                var viewModel = item as EngineDetailViewModel;
                bool isHidden = viewModel.IsHiddenContent;
                template = new DataTemplate(() => {
                    return new EngineDetailView(isHidden);
                });
            }

            return template;
        }
        
    }
}
