using System;
using System.Threading;
using System.Threading.Tasks;
using MagnuM.Services.Backgrounding;
using MagnuM.Services.SystemManager;
using Xamarin.Forms;

namespace MagnuM.Droid.Services.Backgrounding
{
    /// <summary>
    /// Drops the server connection when the app stays in the background for the given minutes.
    /// </summary>
    public class AndroidBackgroundDisconnectService : IBackgroundDisconnectService
    {
        private readonly ISystemManager _systemManager;
        private CancellationToken _token;

        public AndroidBackgroundDisconnectService(ISystemManager systemManager)
        {
            _systemManager = systemManager;
        }

        public bool IsRunning { get; private set; }

        /// <summary>
        /// The end of the wait, cancelled or not, is handled on the UI thread, where the app's state
        /// lives. Only the latest wait clears IsRunning, so a cancelled earlier wait cannot end a
        /// newer one.
        /// </summary>
        public void DisconnectAfterDelay(byte minutes, CancellationToken cToken)
        {
            _token = cToken;
            IsRunning = true;
            Task.Delay(TimeSpan.FromMinutes(minutes), cToken).ContinueWith(t => Device.BeginInvokeOnMainThread(() =>
            {
                if (!cToken.IsCancellationRequested)
                {
                    _systemManager.Disconnect();
                }
                if (_token == cToken)
                {
                    IsRunning = false;
                }
            }));
        }
    }
}
