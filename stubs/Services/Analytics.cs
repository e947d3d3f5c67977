// Stand-in for the analytics service: it keeps and prints the events it receives.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Analytics
{
    public static class AnalyticsService
    {
        public static readonly List<(string Name, IDictionary<string, object> Data)> Events = new List<(string Name, IDictionary<string, object> Data)>();

        public static void CustomEvent(string name, IDictionary<string, object> data)
        {
            Events.Add((name, data));
            Console.WriteLine("Analytics event " + name + ": " + string.Join(", ", data.Select(d => d.Key + "=" + d.Value)));
        }
    }
}
