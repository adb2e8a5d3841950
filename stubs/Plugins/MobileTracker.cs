// Stands in for the mobile tracker plugin (MobileTrackerBinding): each install, open, close and
// action with its parameters is written to the console.
using System.Collections.Generic;
using UnityEngine;

public static class MobileTrackerBinding {
	public static void Initiate(bool debugMode) {
		Debug.Log("Tracker initiated");
	}

	public static void trackInstall() {
		Debug.Log("Tracker install");
	}

	public static void trackOpen() {
		Debug.Log("Tracker open");
	}

	public static void trackClose() {
		Debug.Log("Tracker close");
	}

	public static void trackAction(string action) {
		Debug.Log("Tracker action: " + action);
	}

	public static void trackActionByArrays(string action, Dictionary<string, string> parameters) {
		Debug.Log("Tracker action: " + action + " " + EventParameters.Format(parameters));
	}
}
