// Stand-in for Prism.Mvvm: BindableBase and view-model autowiring by name (Views.XView -> ViewModels.XViewModel).
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Prism.Navigation;
using Prism.Unity;
using Xamarin.Forms;

namespace Prism.Mvvm
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public static class ViewModelLocator
    {
        /// <summary>
        /// Builds the view model through the container; a page's view model gets a navigation
        /// service bound to that page as its "navigationService" constructor argument.
        /// </summary>
        public static void SetAutowireViewModel(BindableObject view, bool value)
        {
            var type = view.GetType();
            var viewModelType = value ? type.Assembly.GetType(type.FullName.Replace(".Views.", ".ViewModels.") + "Model") : null;
            if (viewModelType == null)
            {
                return;
            }
            var navigationService = PageNavigation.ServiceFor((Page)view);
            view.BindingContext = ((PrismApplication)Application.Current).Container.Resolve(viewModelType, null,
                new global::Unity.Resolution.ParameterOverride("navigationService", navigationService));
        }
    }
}
