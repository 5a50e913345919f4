// Stand-in for AuditApp.Android, the rate-prompt library: it keeps the settings and prompts nothing.
using System;
using Android.App;

namespace AuditApp.Android
{
    /// <summary>
    /// The prompt's texts and timing, set once at start-up.
    /// </summary>
    public class AndroidInterceptAudit
    {
        public static AndroidInterceptAudit Instance { get; } = new AndroidInterceptAudit();

        public string UserIdentifierHint { get; set; }
        public string UserCommentsHint { get; set; }
        public int UsesUntilPrompt { get; set; }
        public TimeSpan TimeUntilPrompt { get; set; }
        public TimeSpan RemindLaterTimeToWait { get; set; }
        public string PromptTitle { get; set; }
        public string PositiveButtonText { get; set; }
        public string NegativeButtonText { get; set; }
        public string DontRemindButtonText { get; set; }
        public string RemindLaterButtonText { get; set; }
        public string SuggestionHeaderText { get; set; }
        public string UserCommentValidationText { get; set; }

        /// <summary>
        /// Never raised, since no prompt is shown.
        /// </summary>
        public event EventHandler UserResponded;
    }

    public class AndroidPlaystoreAudit
    {
        public static AndroidPlaystoreAudit Instance { get; } = new AndroidPlaystoreAudit();

        /// <summary>
        /// Does nothing: no prompt is shown.
        /// </summary>
        public void Run(Activity activity)
        {
        }
    }
}
