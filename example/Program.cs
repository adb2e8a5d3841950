// The start: does the engine's part (scenes built in code, frames, input) and plays the game
// from StartScript through the engine stand-in.
using System;
using UnityEngine;

static class Program {
	static void Main() {
		Host.Register("Start", () => new GameObject("Start").AddComponent<StartScript>());
		Host.Register("MainMenu", () => { });
		Host.SceneLoaded += name => Console.WriteLine("Scene loaded: " + name);
		Host.Load("Start");
		Host.Step(5);
	}
}
