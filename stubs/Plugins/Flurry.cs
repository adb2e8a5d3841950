// Stands in for the Flurry analytics plugin (FlurryAndroid): each session start and end, event
// with its parameters and timed-event end is written to the console.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class FlurryAndroid {
	public static void onStartSession(string apiKey) {
		Debug.Log("Flurry session started");
	}

	public static void onEndSession() {
		Debug.Log("Flurry session ended");
	}

	public static void logEvent(string eventName, bool isTimed) {
		Debug.Log("Flurry event: " + eventName + (isTimed ? " (timed)" : ""));
	}

	public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed) {
		Debug.Log("Flurry event: " + eventName + " " + EventParameters.Format(parameters) + (isTimed ? " (timed)" : ""));
	}

	public static void endTimedEvent(string eventName) {
		Debug.Log("Flurry timed event ended: " + eventName);
	}
}

// Writes parameters as {key=value, ...} in the order the game added them.
static class EventParameters {
	internal static string Format(Dictionary<string, string> parameters) {
		var s = new StringBuilder("{");
		if (parameters != null)
			foreach (var p in parameters) {
				if (s.Length > 1) s.Append(", ");
				s.Append(p.Key).Append('=').Append(p.Value);
			}
		return s.Append('}').ToString();
	}
}
