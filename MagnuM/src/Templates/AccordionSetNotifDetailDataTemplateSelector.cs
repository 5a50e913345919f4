/*
 * Builds a NotificationsSettingsDetailView template for SettingsNotificationsDetailViewModel items
 * whose notification count is Four or Six. It passes the count, units and notification type to the
 * view. Only an exact type match is handled; other items and other counts yield a null template.
 */
using Xamarin.Forms;
using MagnuM.Controls;
using MagnuM.Views;
using MagnuM.Enums;
using MagnuM.ViewModels;

namespace MagnuM.Templates
{
    public class AccordionSetNotifDetailDataTemplateSelector: DataTemplateSelector
    {
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var itemType = item?.GetType();
            DataTemplate template = null;
            if (itemType == typeof(SettingsNotificationsDetailViewModel))
            {
                var viewModel = item as SettingsNotificationsDetailViewModel;
                var type = viewModel.NotificationSettingsCount;
                switch (type)
                {
                    case EAccordionElementCount.Four:
                        {
                            // The values are copied into locals when the template is chosen, so
                            // views created later keep them even if the view model changes
                            // afterwards.
                            var count = viewModel.NotificationSettingsCount;
                            var units = viewModel.NotificationUnits;
                            var notificationType = viewModel.NotificationType;
                            template = new DataTemplate(() => {
                                return new NotificationsSettingsDetailView(count,
                                                                            units,
                                                                             notificationType);
                            });
                        }
                        break;
                    // Six builds the same view as Four; only the count passed in differs.
                    case EAccordionElementCount.Six:
                        {
                            var count = viewModel.NotificationSettingsCount;
                            var units = viewModel.NotificationUnits;
                            var notificationType = viewModel.NotificationType;
                            template = new DataTemplate(() => {
                                return new NotificationsSettingsDetailView(count,
                                                                            units,
                                                                             notificationType);
                            });
                        }
                        break;
                    // Counts such as One, Two or Three leave the template null.
                    default:
                        break;
                }
            }

            return template;
        }
    }
}
