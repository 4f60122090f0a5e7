// Stand-in for Unity Analytics (UnityEngine.Analytics): prints each custom event with its parameters.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok, TooManyItems }

	public static class Analytics
	{
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			if (eventData != null && eventData.Count > 10) return AnalyticsResult.TooManyItems;
			// Unity Analytics sends the event to its service; this stub never does.
			Debug.Log("[Analytics] " + customEventName + (eventData == null ? "" : " {" + string.Join(", ", eventData.Select(p => p.Key + ": " + p.Value)) + "}"));
			return AnalyticsResult.Ok;
		}
	}
}
