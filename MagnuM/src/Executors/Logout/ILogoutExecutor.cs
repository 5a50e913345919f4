/*
 * Performs logout through the given navigation service, resetting the PIN code unless the caller
 * asks not to.
 */
using Prism.Navigation;
using System.Threading.Tasks;

namespace MagnuM.Executors.Logout
{
    public interface ILogoutExecutor
    {
        Task PerformLogoutAsync(INavigationService navigationService, bool needResetPinCode = true);
    }
}
