// Stands in for the analytics service: logs each event and keeps the names reported.
using System.Collections.Generic;
using UnityEngine;

public static class AnalyticsManager
{
    public static List<string> reported = new List<string>();

    public static void ReportEvent(string eventName)
    {
        Debug.Log("Analytics event: " + eventName);
        reported.Add(eventName);
    }
}
