// Stand-in for Acr.UserDialogs: dialogs, loading text and toasts kept in lists that the stand-in phone shows and answers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        IDisposable Loading(string title = null);
        void Alert(string message, string title = null, string okText = null);
        Task AlertAsync(string message, string title = null, string okText = null);
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null);
        Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons);
        void Toast(string title, TimeSpan? dismissTimer = null);
    }

    public class UserDialogs : IUserDialogs
    {
        private static readonly object _sync = new object();
        private static readonly List<OpenDialog> _open = new List<OpenDialog>();
        private static readonly List<string> _toasts = new List<string>();
        private static string _loadingText;
        private static Func<object> _topActivity;

        public static IUserDialogs Instance { get; } = new UserDialogs();

        /// <summary>
        /// The Android head hands in the getter of the activity that dialogs show on; kept, though
        /// here they show on the stand-in phone's screen.
        /// </summary>
        public static void Init(Func<object> topActivity)
        {
            _topActivity = topActivity;
        }

        /// <summary>
        /// Dialogs waiting for a tap, oldest first.
        /// </summary>
        public static IReadOnlyList<OpenDialog> Open { get { lock (_sync) return _open.ToArray(); } }

        /// <summary>
        /// Text of the Loading shown now, null if none.
        /// </summary>
        public static string LoadingText { get { lock (_sync) return _loadingText; } }

        public static IReadOnlyList<string> Toasts { get { lock (_sync) return _toasts.ToArray(); } }

        public IDisposable Loading(string title = null)
        {
            SetLoadingText(title ?? "");
            return new Hide(() => SetLoadingText(null));
        }

        public void Alert(string message, string title = null, string okText = null)
        {
            Show(title, message, okText ?? "OK");
        }

        public Task AlertAsync(string message, string title = null, string okText = null)
        {
            return Show(title, message, okText ?? "OK");
        }

        public async Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null)
        {
            return await Show(title, message, okText ?? "OK", cancelText ?? "Cancel") == (okText ?? "OK");
        }

        public Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons)
        {
            // The cancel token is ignored, so the sheet stays open until Answer is called, unlike
            // the library, which dismisses it when the token is cancelled.
            return Show(title, null, buttons.Concat(new[] { cancel, destructive }).Where(b => b != null).ToArray());
        }

        public void Toast(string title, TimeSpan? dismissTimer = null)
        {
            // The dismiss timer is ignored and a toast is never removed from the list, whereas a
            // real toast disappears after its time.
            lock (_sync) _toasts.Add(title);
        }

        internal static void Close(OpenDialog dialog)
        {
            lock (_sync) _open.Remove(dialog);
        }

        private static Task<string> Show(string title, string message, params string[] buttons)
        {
            var dialog = new OpenDialog(title, message, buttons);
            lock (_sync) _open.Add(dialog);
            // The task completes only when Answer is called on this dialog, not from a native tap.
            // Alert drops the task, but the dialog still stays in Open until it is answered.
            return dialog.Answered;
        }

        private static void SetLoadingText(string text)
        {
            lock (_sync) _loadingText = text;
        }

        private class Hide : IDisposable
        {
            private readonly Action _hide;

            public Hide(Action hide)
            {
                _hide = hide;
            }

            public void Dispose()
            {
                _hide();
            }
        }
    }

    /// <summary>
    /// A dialog on screen; Answer taps one of its buttons.
    /// </summary>
    public class OpenDialog
    {
        private readonly TaskCompletionSource<string> _answer = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);

        internal OpenDialog(string title, string message, string[] buttons)
        {
            Title = title;
            Message = message;
            Buttons = buttons;
        }

        public string Title { get; }
        public string Message { get; }
        public IReadOnlyList<string> Buttons { get; }

        internal Task<string> Answered => _answer.Task;

        public void Answer(string button)
        {
            UserDialogs.Close(this);
            _answer.TrySetResult(button);
        }
    }
}
