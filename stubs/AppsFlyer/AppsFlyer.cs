// Stand-in for AppsFlyer (AppsFlyer Unity plug-in, old static API): each event is written to the console with its values.
using System;
using System.Collections.Generic;
using System.Linq;

public static class AppsFlyer
{
    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        Console.WriteLine("[AppsFlyer] " + eventName + " {" + string.Join(", ", eventValues.Select(kv => kv.Key + ": " + kv.Value)) + "}");
    }
}
