// Stand-in for the AppsFlyer Unity plug-in (v4, analytics): keeps the key, the app id and every event it is given.
using System.Collections.Generic;

public static class AppsFlyer
{
    public static string DevKey { get; private set; }
    public static string AppId { get; private set; }

    /// <summary>Events tracked so far: name and parameters, in order.</summary>
    public static readonly List<KeyValuePair<string, Dictionary<string, string>>> Events = new List<KeyValuePair<string, Dictionary<string, string>>>();

    public static void init(string devKey) { DevKey = devKey; }
    public static void setAppID(string appId) { AppId = appId; }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        Events.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName, new Dictionary<string, string>(eventValues ?? new Dictionary<string, string>())));
    }
}
