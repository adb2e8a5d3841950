// Stands in for the engine's SystemInfo (device facts).
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine {
	public static class SystemInfo {
		public static string deviceUniqueIdentifier {
			get {
				byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName));
				return Convert.ToHexString(hash).ToLowerInvariant().Substring(0, 32);
			}
		}

		// A dual-core device unless the host sets another (the loading screen and bar depend on it).
		public static int processorCount { get; internal set; } = 2;
	}
}
