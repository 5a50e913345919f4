// Stand-in for Prism.Unity.Forms: the application base that builds the Unity container and starts navigation.
using Prism.Events;
using Prism.Navigation;
using Prism.Unity.Navigation;
using Xamarin.Forms;

namespace Prism.Unity
{
    public interface IPlatformInitializer
    {
        void RegisterTypes(global::Unity.IUnityContainer container);
    }

    public abstract class PrismApplication : Application
    {
        /// <summary>
        /// Start-up order: container, base registrations, RegisterTypes, platform registrations,
        /// OnInitialized.
        /// </summary>
        protected PrismApplication(IPlatformInitializer initializer = null)
        {
            Container = new global::Unity.UnityContainer();
            global::Unity.UnityContainerExtensions.RegisterInstance<IEventAggregator>(Container, new EventAggregator());
            NavigationService = global::Unity.UnityContainerExtensions.Resolve<UnityPageNavigationService>(Container);
            RegisterTypes();
            initializer?.RegisterTypes(Container);
            OnInitialized();
        }

        public global::Unity.IUnityContainer Container { get; }

        /// <summary>
        /// Bound to no page: relative navigation goes from MainPage.
        /// </summary>
        protected INavigationService NavigationService { get; }

        protected abstract void RegisterTypes();

        protected abstract void OnInitialized();
    }

    public static class UnityExtensions
    {
        /// <summary>
        /// Registers the page for navigation under its class name.
        /// </summary>
        public static global::Unity.IUnityContainer RegisterTypeForNavigation<TView>(this global::Unity.IUnityContainer container)
            where TView : Page
        {
            return global::Unity.UnityContainerExtensions.RegisterType(container, typeof(object), typeof(TView), typeof(TView).Name);
        }
    }
}
