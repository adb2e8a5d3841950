using UnityEngine;
using Xunit;

public class StartTests {
	[Fact]
	public void StartScriptLoadsTheMainMenu() {
		Host.Reset();
		Host.Register("Start", () => new GameObject("Start").AddComponent<StartScript>());
		Host.Register("MainMenu", () => { });
		Host.Load("Start");
		Host.Step(2);
		Assert.Equal("MainMenu", Application.loadedLevelName);
	}
}
