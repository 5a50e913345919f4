// Stand-in for Prism.Navigation (Prism.Forms 6.3): URI navigation, parameters, navigation callbacks.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Navigation;
using Prism.Unity;
using Prism.Unity.Navigation;
using Xamarin.Forms;

namespace Prism.Navigation
{
    public enum NavigationMode
    {
        Back,
        New
    }

    public interface INavigationService
    {
        Task NavigateAsync(string name, NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true);

        Task<bool> GoBackAsync(NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true);
    }

    public interface INavigatingAware
    {
        void OnNavigatingTo(NavigationParameters parameters);
    }

    public interface INavigatedAware
    {
        void OnNavigatedFrom(NavigationParameters parameters);

        void OnNavigatedTo(NavigationParameters parameters);
    }

    public interface INavigationAware : INavigatingAware, INavigatedAware
    {
    }

    public interface IDestructible
    {
        void Destroy();
    }

    public class NavigationParameters : Dictionary<string, object>
    {
        internal NavigationMode Mode;

        public bool TryGetValue<T>(string key, out T value)
        {
            var found = base.TryGetValue(key, out object result);
            // The stored value is cast straight to T, so a value of another type, such as a string
            // read as an int, throws InvalidCastException, where Prism converts such values
            // instead.
            value = found ? (T)result : default;
            return found;
        }

        public T GetValue<T>(string key)
        {
            return TryGetValue(key, out T value) ? value : default;
        }
    }

    public static class NavigationParametersExtensions
    {
        public static NavigationMode GetNavigationMode(this NavigationParameters parameters) => parameters.Mode;
    }

    public static class PageNavigation
    {
        /// <summary>
        /// A navigation service that navigates from the given page.
        /// </summary>
        public static INavigationService ServiceFor(Page page)
        {
            return new UnityPageNavigationService(Container) { Page = page };
        }

        internal static global::Unity.IUnityContainer Container => ((PrismApplication)Application.Current).Container;

        internal static Page CreatePage(string name) => (Page)Container.Resolve(typeof(object), name);

        internal static NavigationParameters Stamp(NavigationParameters parameters, NavigationMode mode)
        {
            parameters = parameters ?? new NavigationParameters();
            parameters.Mode = mode;
            return parameters;
        }

        /// <summary>
        /// Calls the action on the page and on its view model, where they implement T.
        /// </summary>
        internal static void Invoke<T>(Page page, Action<T> action)
        {
            if (page is T view)
            {
                action(view);
            }
            if (page?.BindingContext is T viewModel)
            {
                action(viewModel);
            }
        }

        /// <summary>
        /// The page on screen under any popup: the top modal page or MainPage, inside its NavigationPage.
        /// </summary>
        internal static Page Displayed()
        {
            var mainPage = Application.Current.MainPage;
            return Inner(mainPage?.Navigation.ModalStack.LastOrDefault() ?? mainPage);
        }

        internal static Page Inner(Page page) => page is NavigationPage navigationPage ? navigationPage.CurrentPage : page;

        internal static void Destroy(Page page)
        {
            if (page is NavigationPage navigationPage)
            {
                foreach (var child in navigationPage.Navigation.NavigationStack.Reverse())
                {
                    Destroy(child);
                }
            }
            Invoke<IDestructible>(page, x => x.Destroy());
        }
    }
}

namespace Prism.Unity.Navigation
{
    public class UnityPageNavigationService : INavigationService
    {
        private readonly global::Unity.IUnityContainer _container;

        public UnityPageNavigationService(global::Unity.IUnityContainer container)
        {
            _container = container;
        }

        /// <summary>
        /// The page this service navigates from; null for the application's service.
        /// </summary>
        internal Page Page { get; set; }

        /// <summary>
        /// "/A/B" replaces MainPage with A holding B; "A" is pushed onto the NavigationPage the
        /// current page is in, or modally when it is in none (or becomes MainPage when there is none).
        /// </summary>
        public async Task NavigateAsync(string name, NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
        {
            parameters = PageNavigation.Stamp(parameters, NavigationMode.New);
            // Segments are split on '/' only, and query strings are not read. A segment such as
            // "A?id=1" is resolved under that whole name, unlike Prism, which moves the part after
            // '?' into the parameters.
            var pages = name.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(PageNavigation.CreatePage).ToList();
            foreach (var page in pages)
            {
                PageNavigation.Invoke<INavigatingAware>(page, x => x.OnNavigatingTo(parameters));
            }
            foreach (var page in pages.Skip(1))
            {
                await pages[0].Navigation.PushAsync(page, false);
            }

            var application = Application.Current;
            var current = Page ?? application.MainPage;
            if (name.StartsWith("/") || current == null)
            {
                var oldPages = application.MainPage?.Navigation.ModalStack.Reverse().Append(application.MainPage).ToList();
                while (application.MainPage?.Navigation.ModalStack.Count > 0)
                {
                    await application.MainPage.Navigation.PopModalAsync(false);
                }
                application.MainPage = pages[0];
                PageNavigation.Invoke<INavigatedAware>(current, x => x.OnNavigatedFrom(parameters));
                oldPages?.ForEach(PageNavigation.Destroy);
            }
            else
            {
                var navigationPage = current as NavigationPage ?? current.Parent as NavigationPage;
                if (useModalNavigation ?? navigationPage == null)
                {
                    await application.MainPage.Navigation.PushModalAsync(pages[0], animated);
                }
                else
                {
                    await navigationPage.PushAsync(pages[0], animated);
                }
                PageNavigation.Invoke<INavigatedAware>(current, x => x.OnNavigatedFrom(parameters));
            }
            foreach (var page in pages)
            {
                PageNavigation.Invoke<INavigatedAware>(page, x => x.OnNavigatedTo(parameters));
            }
        }

        /// <summary>
        /// Pops this page (modally when it is in no NavigationPage); false when there is nothing below it.
        /// </summary>
        public async Task<bool> GoBackAsync(NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
        {
            parameters = PageNavigation.Stamp(parameters, NavigationMode.Back);
            var page = Page ?? PageNavigation.Displayed();
            var navigationPage = page.Parent as NavigationPage;
            var modal = useModalNavigation ?? navigationPage == null;
            var stack = modal ? Application.Current.MainPage.Navigation.ModalStack : navigationPage.Navigation.NavigationStack;
            if (stack.Count < (modal ? 1 : 2))
            {
                return false;
            }
            var previous = PageNavigation.Inner(stack.Count > 1 ? stack[stack.Count - 2] : Application.Current.MainPage);

            PageNavigation.Invoke<INavigatingAware>(previous, x => x.OnNavigatingTo(parameters));
            if (modal)
            {
                await Application.Current.MainPage.Navigation.PopModalAsync(animated);
            }
            else
            {
                await navigationPage.PopAsync(animated);
            }
            PageNavigation.Invoke<INavigatedAware>(page, x => x.OnNavigatedFrom(parameters));
            PageNavigation.Invoke<INavigatedAware>(previous, x => x.OnNavigatedTo(parameters));
            PageNavigation.Destroy(page);
            return true;
        }
    }
}
