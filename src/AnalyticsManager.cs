/*
 * Each tracking call writes one log line through Debug.Log, prefixed "analytics:", and the class
 * is reached through its static Instance.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace HyperCubeSDK
{
    public enum TransactionType { Credit, Debit }

    /// <summary>
    /// The analytics service is not here: each event is written to the log, one line each.
    /// </summary>
    public class AnalyticsManager
    {
        public static AnalyticsManager Instance { get; } = new AnalyticsManager();

        public void TrackDesign(string eventName)
        {
            Debug.Log("analytics: " + eventName);
        }

        public void TrackDesign(string eventName, float value, Dictionary<string, object> fields)
        {
            // fields must not be null. Each entry prints as key=value, so name "x", value 2 and
            // {level: 3} log "analytics: x 2 level=3".
            Debug.Log("analytics: " + eventName + " " + value + " " + string.Join(" ", fields.Select(f => f.Key + "=" + f.Value)));
        }

        public void TrackResource(TransactionType type, string currency, float amount, string itemType, string itemId)
        {
            Debug.Log("analytics: " + type + " " + amount + " " + currency + " " + itemType + "/" + itemId);
        }
    }
}
