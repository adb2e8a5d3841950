// The start: does the engine's part (scenes built in code, frames, input) and plays the game from
// StartScript through a menu, the first level and the success screen to the next level.
using System;
using UnityEngine;

static class Program {
	static void Main() {
		Play.Run(Console.WriteLine);
	}
}

/// <summary>The run a player makes, fed to the engine stand-in; the example and its test share it.</summary>
public static class Play {
	public static void Run(Action<string> print) {
		Scenes.Register();
		Host.SceneLoaded += name => print("Scene loaded: " + name);
		Host.Load("Start");
		Host.Step(2);

		Tap("Season_1_Trigger");
		Tap("Level_01");
		Host.Step(10);

		GameObject body = GameObject.Find("Body");
		Vector3 frog = Camera.main.WorldToScreenPoint(body.transform.position);
		Touch(frog.x, frog.y, TouchPhase.Began);
		Touch(frog.x + 40f, frog.y - 80f, TouchPhase.Moved);
		Touch(frog.x + 60f, frog.y - 160f, TouchPhase.Moved);
		Touch(frog.x + 60f, frog.y - 160f, TouchPhase.Ended);
		print("Jump: velocity " + body.GetComponent<Rigidbody>().velocity);

		Host.Trigger(GameObject.Find("Fly"), body, Contact.Enter);
		Host.Step(15);
		print("Fly caught: " + (GameObject.Find("Fly") == null ? "eaten" : "still there"));

		Host.Trigger(body, GameObject.Find("Exit"), Contact.Enter);
		Host.Step(120);
		PlayerPrefsScript prefs = GameObject.FindGameObjectWithTag("PlayerPrefs").GetComponent<PlayerPrefsScript>();
		print("Score: " + GameObject.Find("Score_Display").GetComponent<tk2dTextMesh>().text);
		print("Saved: " + Scenes.Season1[0] + " flies " + prefs.GetCaughtNumberOfFliesInLevel(0, 0) + ", score " + prefs.GetScore()
			+ "; " + Scenes.Season1[1] + " open " + prefs.IsLevelOpen(0, 1));

		Tap("Next");
		Host.Step(10);
	}

	/// <summary>A touch that begins on the object in one frame and ends on it in the next, as the main camera sees it.</summary>
	static void Tap(string name) {
		Vector3 p = Camera.main.WorldToScreenPoint(GameObject.Find(name).transform.position);
		Touch(p.x, p.y, TouchPhase.Began);
		Touch(p.x, p.y, TouchPhase.Ended);
		Host.Step();
	}

	static void Touch(float x, float y, TouchPhase phase) {
		Host.SetTouches(Host.Touch(x, y, phase));
		Host.Step();
	}
}
