/*
 * Sends named custom events with string properties to App Center Analytics, and turns analytics
 * collection on whenever an instance is created.
 */
using System.Collections.Generic;
using Microsoft.AppCenter.Analytics;

namespace MagnuM.Services.Analytics
{
    public class MobileCenterAnalytics : IAnalyticsService
    {
        public MobileCenterAnalytics()
        {
            Microsoft.AppCenter.Analytics.Analytics.SetEnabledAsync(true);
        }

        public void TransferCustomEvent(string name, Dictionary<string, string> param)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent(name, param);
        }
    }
}
