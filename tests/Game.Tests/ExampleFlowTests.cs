/*
 * Runs the whole scripted play-through with Play.Run and collects every line it reports. It then
 * checks the scenes loaded in order, the fly caught, and what PlayerPrefs holds afterwards.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The example's run, through the example's own scenes and steps.</summary>
public class ExampleFlowTests {
	[Fact]
	public void ThePlayedLevelIsSavedWithItsFlyAndScoreAndTheNextLevelOpens() {
		Scene.Reset();
		List<string> lines = new List<string>();

		Play.Run(lines.Add);

		PlayerPrefsScript prefs = Scene.Prefs();
		Assert.Empty(Host.errors);
		Assert.Equal(new[] { "Start", "MainMenu", "Season_1_Level_Selection", "Season_1_Level_1", "Success_Layer", "Season_1_Level_2" },
			lines.FindAll(l => l.StartsWith("Scene loaded: ")).ConvertAll(l => l.Substring("Scene loaded: ".Length)));
		Assert.Contains("Fly caught: eaten", lines);
		Assert.Equal(1, prefs.GetCaughtNumberOfFliesInLevel(0, 0));
		Assert.True(prefs.GetScore() > 1000, "score " + prefs.GetScore());
		// SEASON0 starts with the played level's record, including its score, followed by the
		// newly opened second level with zeros.
		Assert.StartsWith("Season_1_Level_1,1,1,1," + prefs.GetScore() + ";Season_1_Level_2,1,0,0,0", PlayerPrefs.GetString("SEASON0"));
		Assert.True(prefs.IsLevelOpen(0, 1));
		Assert.Equal("Season_1_Level_2", Application.loadedLevelName);
	}
}
