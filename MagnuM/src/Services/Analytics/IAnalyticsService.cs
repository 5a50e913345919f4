/*
 * Sends a named custom analytics event with optional string parameters.
 */
using System.Collections.Generic;

namespace MagnuM.Services.Analytics
{
    public interface IAnalyticsService
    {
        void TransferCustomEvent(string name, Dictionary<string, string> param = null);
    }
}
