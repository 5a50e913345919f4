/*
 * Builds a string dictionary describing an error (caller location, optional message, extra entries
 * and exception type) and sends it as one "ErrorMessage" analytics event.
 */
using System;
using System.Collections.Generic;
using MagnuM.Services.Analytics;
using System.Runtime.CompilerServices;

namespace MagnuM.Helpers
{
    public static class ErrorsTracker
    {
        public static void TrackError(Exception Ex = null, string Message = null, Dictionary<string, string> dict = null,
            [CallerMemberName] string CallerName = null,
            [CallerFilePath] string CallerFile = null,
            [CallerLineNumber] int CallerLineNumber = 0)
        {

            IAnalyticsService analyticsService = App.Resolve<IAnalyticsService>();
            var data = new Dictionary<string, string>();

            if (!string.IsNullOrEmpty(CallerName)) data[nameof(CallerName)] = CallerName;
            if (!string.IsNullOrEmpty(CallerFile)) data[nameof(CallerFile)] = CallerFile;
            // The line number is recorded even when it is 0.
            data[nameof(CallerLineNumber)] = CallerLineNumber.ToString();
            if (!string.IsNullOrEmpty(Message)) data["Message"] = Message;

            if (dict != null)
            {
                // Entries in dict overwrite the caller and message values set above when their
                // keys match.
                foreach (var kv in dict)
                    data[kv.Key] = kv.Value;
            }

            if (Ex != null)
            {
                // Only the type name is sent, not the exception's message or stack trace, and it
                // replaces any "ExceptionType" entry taken from dict.
                data["ExceptionType"] = Ex.GetType().Name;
            }

            analyticsService.TransferCustomEvent("ErrorMessage", data);
        }
    }
}
