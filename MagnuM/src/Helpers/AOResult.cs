/*
 * Carries an operation's outcome from the code that runs it to its caller. The producer sets the
 * outcome only through the Set methods, because the properties have private setters. The caller
 * reads IsSuccess, ErrorId, Message and Exception, plus Result in the generic form. A new instance
 * reports failure with no error details.
 */
using System;

namespace MagnuM.Helpers
{
    /// <summary>
    /// Outcome of an operation: success flag, error id, message and exception.
    /// </summary>
    public class AOResult
    {
        public AOResult(string callerName = null)
        {
        }

        public bool IsSuccess { get; private set; }
        public bool TrackingResult { get; set; }
        public string ErrorId { get; private set; }
        public string Message { get; private set; }
        public Exception Exception { get; private set; }

        public void SetSuccess() => IsSuccess = true;

        /// <summary>
        /// Clears only the flag; any earlier ErrorId, Message and Exception stay.
        /// </summary>
        public void SetFailure() => IsSuccess = false;

        public void SetError(string errorId, string message, Exception ex = null) => SetResult(false, errorId, message, ex);

        public void SetResult(bool isSuccess, string errorId, string message, Exception ex)
        {
            IsSuccess = isSuccess;
            ErrorId = errorId;
            Message = message;
            Exception = ex;
        }
    }

    /// <summary>
    /// SetResult(T) stores the payload but leaves IsSuccess false; SetSuccess(T) sets both.
    /// </summary>
    public class AOResult<T> : AOResult
    {
        public AOResult(string callerName = null) : base(callerName)
        {
        }

        public T Result { get; private set; }

        public void SetSuccess(T result)
        {
            Result = result;
            SetSuccess();
        }

        /// <summary>
        /// Stores the payload only, and IsSuccess keeps its previous value.
        /// </summary>
        public void SetResult(T result) => Result = result;

        public void SetResult(T result, bool isSuccess, string errorId, string message)
        {
            Result = result;
            // Passes no exception, so any Exception stored earlier is cleared.
            SetResult(isSuccess, errorId, message, null);
        }
    }
}
