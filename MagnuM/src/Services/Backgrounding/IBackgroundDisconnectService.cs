/*
 * Disconnects after a delay in minutes, can be cancelled by token, and reports whether it is
 * running.
 */
using System.Threading;

namespace MagnuM.Services.Backgrounding
{
    public interface IBackgroundDisconnectService
    {
        bool IsRunning { get; }
        void DisconnectAfterDelay(byte minutes, CancellationToken cToken);
    }

}
