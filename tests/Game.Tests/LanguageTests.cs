/*
 * Checks the localized texts. In German, and in Japanese falling back to English, it reads the
 * main menu's season caption and an achievement text. It also resolves every achievement key in
 * the five supported languages and checks the XML export of the English entries. MenuTexts builds
 * the kept objects, the main menu and an AchievementText object, steps two frames and returns both
 * texts.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

public class LanguageTests {
	[Fact]
	public void GermanPlayerSeesGermanSeasonNameAndAchievementText() {
		Scene.Reset();
		Host.Language = SystemLanguage.German;
		string[] texts = MenuTexts();
		Assert.Equal("Saison 1", texts[0]);
		// Slip 9: the achievement text finds the dictionary on the "PlayerPrefs" object, not on its own.
		Assert.Equal("Vielfraß\nFriss 500 Fliegen.", texts[1]);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void OtherLanguagesFallBackToEnglish() {
		Scene.Reset();
		Host.Language = SystemLanguage.Japanese;
		string[] texts = MenuTexts();
		Assert.Equal("Season 1", texts[0]);
		Assert.Equal("Hungry Guy\nEat 500 flies.", texts[1]);
	}

	[Fact]
	public void AchievementKeysResolveWithOrWithoutThePrefixInEveryLanguage() {
		Scene.Reset();
		LanguageDictionaryScript dictionary = Scene.Build(() => Scenes.Object("PlayerPrefs", "PlayerPrefs").AddComponent<LanguageDictionaryScript>());
		// The prefix is the HUNGRY key up to and including its first underscore, so the name can
		// be looked up both with and without it.
		string prefix = Achievement.HUNGRY.Substring(0, Achievement.HUNGRY.IndexOf('_') + 1);
		Assert.Equal("Hungry Guy", dictionary.GetAchNameForKey(Achievement.HUNGRY.Substring(prefix.Length)));
		Assert.Equal("Eat 500 flies.", dictionary.GetAchDescrForKey(Achievement.HUNGRY));
		// Unknown keys come back unchanged, including the prefix of an achievement name.
		Assert.Equal(prefix + "NOTHING", dictionary.GetAchNameForKey(prefix + "NOTHING"));
		Assert.Equal("NO_SUCH_TEXT", dictionary.GetValueForKey("NO_SUCH_TEXT"));

		// Every public static field of Achievement is read as a key string. For each of the five
		// languages, Reset reloads the dictionary, and each key must resolve to a name and a
		// description that differ from the key.
		string[] keys = typeof(Achievement).GetFields(BindingFlags.Public | BindingFlags.Static).Select(f => (string)f.GetValue(null)).ToArray();
		foreach (SystemLanguage language in new[] { SystemLanguage.English, SystemLanguage.German, SystemLanguage.French, SystemLanguage.Italian, SystemLanguage.Spanish }) {
			Host.Language = language;
			dictionary.Reset();
			foreach (string key in keys) {
				Assert.NotEqual(key, dictionary.GetAchNameForKey(key));
				Assert.NotEqual(key, dictionary.GetAchDescrForKey(key));
			}
		}
	}

	[Fact]
	public void ExportXmlWritesTheLanguageEntriesAsItems() {
		Scene.Reset();
		// A fresh temp folder keeps runs apart, and finally deletes it even when an assert fails.
		string folder = Path.Combine(Path.GetTempPath(), "xml-export-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		try {
			XmlConverterScript converter = Scene.Build(() => Scenes.Object("XmlConverter").AddComponent<XmlConverterScript>());
			converter.xmlDirectory = folder;
			converter.systemLanguage = SystemLanguage.English;
			converter.ExportXml();

			XElement language = XDocument.Load(Path.Combine(folder, converter.xmlName)).Root;
			Assert.Equal("en", (string)language.Attribute("key"));
			XElement[] items = language.Element("category").Elements("item").ToArray();
			// The first category holds sixteen items, among them SEASON_1.
			Assert.Equal(16, items.Length);
			Assert.Equal("Season 1", items.Single(i => (string)i.Attribute("name") == "SEASON_1").Value.Trim());
		} finally {
			Directory.Delete(folder, true);
		}
	}

	/// <summary>The main menu on its first season, with an achievement text beside it: the season
	/// caption and the achievement text as shown.</summary>
	static string[] MenuTexts() {
		AchievementTextScript achievement = Scene.Build(() => {
			Scenes.Kept();
			Scenes.MainMenu();
			GameObject go = Scenes.Object("AchievementText");
			go.AddComponent<tk2dTextMesh>();
			AchievementTextScript script = go.AddComponent<AchievementTextScript>();
			script.achievement = Achievement.HUNGRY;
			return script;
		});
		// Two frames let the scripts start and fill in their texts before they are read.
		Host.Step(2);
		return new[] { GameObject.Find("SeasonTitle").GetComponent<tk2dTextMesh>().text, achievement.GetComponent<tk2dTextMesh>().text };
	}
}
