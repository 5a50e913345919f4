// Stand-in for CarouselView.FormsPlugin's CarouselViewControl: shows the item at Position through ItemTemplate.
using System.Collections;
using System.Linq;
using Xamarin.Forms;

namespace CarouselView.FormsPlugin.Abstractions
{
    public class CarouselViewControl : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource),
            typeof(IEnumerable), typeof(CarouselViewControl), null,
            propertyChanged: (b, o, n) => ((CarouselViewControl)b).ShowItem());

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate),
            typeof(DataTemplate), typeof(CarouselViewControl), null,
            propertyChanged: (b, o, n) => ((CarouselViewControl)b).ShowItem());

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position),
            typeof(int), typeof(CarouselViewControl), 0, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((CarouselViewControl)b).ShowItem());

        public int Position
        {
            get => (int)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }

        private void ShowItem()
        {
            // Only the item at Position is built and shown, with no swiping between items, unlike
            // the plugin's carousel. A Position outside the items, or a null or empty source,
            // leaves the content empty.
            object item = ItemsSource?.Cast<object>().ElementAtOrDefault(Position);
            if (item == null || ItemTemplate == null)
            {
                Content = null;
                return;
            }

            DataTemplate template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
            var view = (View)template.CreateContent();
            view.BindingContext = item;
            Content = view;
        }
    }
}
