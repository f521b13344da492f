// Stand-in for the AppsFlyer Unity plug-in (v4, analytics): its calls do nothing.
using System.Collections.Generic;

public static class AppsFlyer
{
    public static void init(string devKey) { }
    public static void setAppID(string appId) { }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
    }
}
