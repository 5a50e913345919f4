/*
 * Chooses the phone detail view for an accordion item from its PhonesCount, and one, two and three
 * phones each get their own view type. Items that are not exactly PhonesDetailViewModel, or that
 * have any other count, get a null template.
 */
using Xamarin.Forms;
using MagnuM.Controls;
using MagnuM.ViewModels;

namespace MagnuM.Templates
{
    public class AccordionPhonesDetailDataTemplateSelector : DataTemplateSelector
    {
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var itemType = item?.GetType();
            DataTemplate template = null;

            // This is an exact type test, so subclasses of PhonesDetailViewModel are not matched.
            if (itemType == typeof(PhonesDetailViewModel))
            {
                var type = (item as PhonesDetailViewModel).PhonesCount;
                switch (type)
                {
                    case Enums.EAccordionElementCount.One:
                        template = new DataTemplate(typeof(OnePhoneDetailView));
                        break;
                    case Enums.EAccordionElementCount.Two:
                        template = new DataTemplate(typeof(TwoPhoneDetailView));
                        break;
                    case Enums.EAccordionElementCount.Three:
                        template = new DataTemplate(typeof(ThreePhoneDetailView));
                        break;
                    default:
                        break;
                }
            }

            return template;
        }
    }
}
