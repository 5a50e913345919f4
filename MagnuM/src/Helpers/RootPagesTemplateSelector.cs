/*
 * Chooses which page template to show for a root view model by its runtime type, returning null
 * for null or any other type.
 */
using MagnuM.ViewModels;
using MagnuM.Views;
using Xamarin.Forms;

namespace MagnuM.Helpers
{
    public class RootPagesTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Built once per selector and reused, so every item of the same view model type gets the
        /// same template instance.
        /// </summary>
        private readonly DataTemplate _mapDataTemplate = new DataTemplate(typeof(MapView));
        private readonly DataTemplate _mainDataTemplate = new DataTemplate(typeof(MainView));
        private readonly DataTemplate _historyDataTemplate = new DataTemplate(typeof(HistoryView));

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item == null) return null;

            if (item is MapViewModel) return _mapDataTemplate;
            if (item is MainViewModel) return _mainDataTemplate;
            if (item is HistoryViewModel) return _historyDataTemplate;

            return null;
        }
    }
}
