// Stands in for the engine's PlayerPrefs (a key-value store, here in memory).
using System.Collections.Generic;

namespace UnityEngine {
	/// <summary>
	/// The engine's Save, GetFloat and SetFloat are absent here.
	/// </summary>
	public static class PlayerPrefs {
		static readonly Dictionary<string, object> store = new Dictionary<string, object>();

		public static int GetInt(string key) {
			return store.TryGetValue(key, out object v) && v is int i ? i : 0;
		}

		public static string GetString(string key) {
			return GetString(key, "");
		}

		public static string GetString(string key, string defaultValue) {
			return store.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
		}

		public static bool HasKey(string key) {
			return store.ContainsKey(key);
		}

		public static void SetInt(string key, int value) {
			store[key] = value;
		}

		public static void SetString(string key, string value) {
			store[key] = value;
		}

		public static void DeleteAll() {
			store.Clear();
		}

		internal static void Reset() {
			store.Clear();
		}
	}
}
