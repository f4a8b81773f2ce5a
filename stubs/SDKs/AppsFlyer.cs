// Stand-in for the AppsFlyer SDK (AppsFlyer, AFInAppEvents); a plain replacement that prints the events it is given
// and records them in AppsFlyer.TrackedEvents for tests.
using System.Collections.Generic;
using UnityEngine;

public static class AppsFlyer
{
    public class TrackedEvent
    {
        public Dictionary<string, string> Values { get; }

        public TrackedEvent(Dictionary<string, string> values)
        {
            Values = values;
        }
    }

    private static readonly List<TrackedEvent> trackedEvents = new List<TrackedEvent>();

    public static IReadOnlyList<TrackedEvent> TrackedEvents => trackedEvents;

    public static void setAppsFlyerKey(string key)
    {
        Debug.Log("AppsFlyer key: " + key);
    }

    public static void setAppID(string appId)
    {
        Debug.Log("AppsFlyer app id: " + appId);
    }

    public static void init(string devKey, string callbackObject)
    {
        Debug.Log("AppsFlyer init: " + devKey + ", callbacks to " + callbackObject);
    }

    /// <summary>
    /// Here the event is only printed, and a copy of its values, without the event name, is kept in
    /// TrackedEvents; the AppsFlyer SDK itself sends the event to AppsFlyer's servers.
    /// </summary>
    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        var values = new Dictionary<string, string>(eventValues);
        trackedEvents.Add(new TrackedEvent(values));
        var pairs = new List<string>();
        foreach (var pair in values)
        {
            pairs.Add(pair.Key + "=" + pair.Value);
        }
        Debug.Log("AppsFlyer event: " + eventName + " {" + string.Join(", ", pairs) + "}");
    }
}

public static class AFInAppEvents
{
    public const string PURCHASE = "af_purchase";
    public const string CURRENCY = "af_currency";
    public const string REVENUE = "af_revenue";
    public const string QUANTITY = "af_quantity";
    public const string COMPLETE_REGISTRATION = "af_complete_registration";
    public const string REGSITRATION_METHOD = "af_registration_method";
}
