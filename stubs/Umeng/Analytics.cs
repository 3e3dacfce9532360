// Stand-in for the Umeng analytics SDK (Umeng): a service, so each call is only recorded in
// Analytics.Calls and logged. Not the makers' code.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Umeng
{
    public static class Analytics
    {
        // Each call as "Method(arg, ...)"; a dictionary argument reads {key=value, ...}.
        public static readonly List<string> Calls = new List<string>();

        internal static void Record(string method, params object[] args)
        {
            string call = method + "(" + string.Join(", ", args.Select(a => a is Dictionary<string, string> d
                ? "{" + string.Join(", ", d.Select(kv => kv.Key + "=" + kv.Value)) + "}" : a)) + ")";
            Calls.Add(call);
            Debug.Log("Umeng " + call);
        }

        public static void StartWithAppKeyAndChannelId(string appKey, string channelId) => Record("StartWithAppKeyAndChannelId", appKey, channelId);
        public static void SetLogEnabled(bool value) => Record("SetLogEnabled", value);
        public static void Event(string eventId) => Record("Event", eventId);
        public static void Event(string eventId, string label) => Record("Event", eventId, label);
        public static void Event(string eventId, Dictionary<string, string> attributes) => Record("Event", eventId, attributes);
        public static void Event(string eventId, Dictionary<string, string> attributes, int value) => Record("Event", eventId, attributes, value);
        public static void onPause() => Record("onPause");
        public static void onResume() => Record("onResume");
        public static void onKillProcess() => Record("onKillProcess");
    }

    public static class GA
    {
        public static void StartLevel(string level) => Analytics.Record("StartLevel", level);
        public static void FinishLevel(string level) => Analytics.Record("FinishLevel", level);
        public static void FailLevel(string level) => Analytics.Record("FailLevel", level);
    }
}
