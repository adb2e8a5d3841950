// Stands in for the engine's Resources and TextAsset (text files beside the game's assembly).
using System;
using System.IO;
using System.Text;

namespace UnityEngine {
	public class TextAsset : Object {
		readonly string content;

		internal TextAsset(string text) {
			content = text;
		}

		public string text => content;
		public byte[] bytes => Encoding.UTF8.GetBytes(content);
	}

	public static class Resources {
		public static Object Load(string name) {
			// Only .txt files load here, while the engine also accepts .json, .bytes and others.
			string path = Path.Combine(GameFolder(), "Resources", name + ".txt");
			if (!File.Exists(path)) return null;
			return new TextAsset(File.ReadAllText(path, Encoding.UTF8)) { name = name };
		}

		static string GameFolder() {
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies()) {
				if (asm.GetName().Name == "Assembly-CSharp" && !string.IsNullOrEmpty(asm.Location))
					return Path.GetDirectoryName(asm.Location);
			}
			return AppContext.BaseDirectory;
		}
	}
}
