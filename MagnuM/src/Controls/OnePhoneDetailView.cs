/*
 * Builds an accordion body holding PhoneViewCounter numbered phone entries, each a label beside a
 * bordered telephone entry bound two-way to a telephone property of the binding context. The
 * constructor calls BuildContent directly, so the count comes from the most derived override even
 * before subclass constructors run; subclasses change only the count. After the first size change
 * it calls OnNeedUpdate once and unsubscribes.
 */
using System;
using System.Windows.Input;
using MagnuM.Helpers;
using MagnuM.Views;
using Xamarin.Forms;

namespace MagnuM.Controls
{
    public class OnePhoneDetailView : AccordionView
    {
        /// <summary>
        /// This is read during the base constructor, so overrides must not depend on state set in a
        /// subclass constructor body, which runs afterwards.
        /// </summary>
        protected virtual int PhoneViewCounter => 1;

        public OnePhoneDetailView() : base()
        {
            this.BackgroundColor = Color.Transparent;
            this.SizeChanged += OnePhoneDetailView_SizeChanged;
            BuildContent();
            
        }

        private void OnePhoneDetailView_SizeChanged(object sender, EventArgs e)
        {
            this.OnNeedUpdate();
            // Detaching after the first call limits OnNeedUpdate to the initial layout; later
            // resizes do not trigger it.
            this.SizeChanged -= OnePhoneDetailView_SizeChanged;
        }

        protected void BuildContent()
        {
            var contentStackLayout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.Transparent,
                Padding = new Thickness(10, 0, 10, 10),
                Spacing = 10
            };

            var phoneNumbersStackLayout = new StackLayout()
            {
                BackgroundColor = Color.Transparent,
                Padding = new Thickness(50, 0, 10, 10),
                Spacing = 10
            };

            // Counts from 1 so that the label text and the binding choice both use the entry's
            // position.
            for (int i = 1; i <= PhoneViewCounter; i++)
            {
                var phoneNumberStackLayout = new StackLayout()
                {
                    BackgroundColor = Color.Transparent,
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(35, 0),
                    Spacing = 20
                };

                var phoneNumberLabel = new Label()
                {
                    BackgroundColor = Color.Transparent,
                    TextColor = Helpers.StyleManager.GetAppResource<Xamarin.Forms.Color>("cloudyBlue"),
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Text = i.ToString()
                };

                var phoneEntry = new Controls.ExtendedBorderEntry()
                {
                    Style = StyleManager.GetAppResource<Style>("BaseEntryStyle"),
                    BorderColor = Helpers.StyleManager.GetAppResource<Xamarin.Forms.Color>("cloudyBlue"),
                    HasBorder = true,
                    TextColor = StyleManager.GetAppResource<Xamarin.Forms.Color>("cloudyBlue"),
                    FontSize = 13,
                    Keyboard = Keyboard.Telephone,
                    CornerRadius = 5,
                    TintColor = StyleManager.GetAppResource<Xamarin.Forms.Color>("AzureEntryCursorColor")
                };
                // Entry 1 binds FirstTelephone, entry 2 SecondTelephone, and every later entry
                // ThirdTelephone, so a count above 3 binds several entries to the same property.
                switch (i)
                {
                    case 1:
                        phoneEntry.SetBinding(Entry.TextProperty, new Binding("FirstTelephone", BindingMode.TwoWay));
                        break;
                    case 2:
                        phoneEntry.SetBinding(Entry.TextProperty, new Binding("SecondTelephone", BindingMode.TwoWay));
                        break;
                    default:
                        phoneEntry.SetBinding(Entry.TextProperty, new Binding("ThirdTelephone", BindingMode.TwoWay));
                        break;
                }

                phoneNumberStackLayout.Children.Add(phoneNumberLabel);
                phoneNumberStackLayout.Children.Add(phoneEntry);
                phoneNumbersStackLayout.Children.Add(phoneNumberStackLayout);
            }

            // The wrapper fills and expands horizontally, so the entries take the row's available
            // width.
            var phoneContentView = new ContentView()
            {
                Content = phoneNumbersStackLayout,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            contentStackLayout.Children.Add(phoneContentView);

            this.Content = contentStackLayout;
        }
    }
}
