// Stand-in for Unity Analytics (UnityEngine.Analytics): each custom event is printed, not sent.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics {
    public enum AnalyticsResult { Ok }

    public static class Analytics {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData) {
            Console.WriteLine("Analytics: " + customEventName + " " + string.Join(", ", eventData.Select(e => e.Key + "=" + e.Value)));
            return AnalyticsResult.Ok;
        }
    }
}
