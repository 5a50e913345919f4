/*
 * Gives view models an awaitable signal that their view has appeared. OnAppearing completes the
 * pending task that WaitViewAppearing returns. OnDisappearing swaps in a new, unfinished task for
 * the next appearance.
 */
using System.Threading.Tasks;
using MagnuM.Services.IPageAction;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Plugin.Popups;

namespace MagnuM.ViewModels
{
    public class BaseViewModel : BindableBase, IPageAction
    {
        private TaskCompletionSource<int> _viewAppearingTcs;

        protected BaseViewModel()
        {
            _viewAppearingTcs = new TaskCompletionSource<int>();
        }

        public virtual void OnAppearing()
        {
            _viewAppearingTcs.SetResult(0);
        }

        public virtual void OnDisappearing()
        {
            _viewAppearingTcs = new TaskCompletionSource<int>();
        }

        protected Task WaitViewAppearing()
        {
            return _viewAppearingTcs.Task;
        }
    }
}
