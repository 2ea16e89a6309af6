// Stand-in for Unity Analytics (UnityEngine.Analytics), a service that is not rebuilt: it logs and
// keeps what it is sent, and answers Ok.
using System.Collections.Generic;

namespace UnityEngine.Analytics {
    public enum AnalyticsResult { Ok }

    public static class Analytics {
        /// <summary>What SendEvent and CustomEvent were sent, in order.</summary>
        public static readonly List<(string name, object value)> sent = new List<(string, object)> ();
        public static readonly List<(string name, IDictionary<string, object> data)> customEvents = new List<(string, IDictionary<string, object>)> ();

        public static AnalyticsResult SendEvent (string customEventName, object value) {
            sent.Add ((customEventName, value));
            Debug.Log ($"Analytics SendEvent {customEventName}: {value}");
            return AnalyticsResult.Ok;
        }
        public static AnalyticsResult CustomEvent (string customEventName, IDictionary<string, object> eventData) {
            customEvents.Add ((customEventName, eventData));
            Debug.Log ($"Analytics CustomEvent {customEventName}: {eventData.Count} values");
            return AnalyticsResult.Ok;
        }
        internal static void Clear () {
            sent.Clear ();
            customEvents.Clear ();
        }
    }
}
