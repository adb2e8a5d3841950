// Stands in for the OAuthBase helper (namespace OAuth): a real OAuth 1.0 HMAC-SHA1 signature
// (RFC 5849), with nonce, timestamp and percent-encoding.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace OAuth {
	public class OAuthBase {
		const string Unreserved = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789-._~";

		// 16 random bytes as lower-case hex.
		public string GenerateNonce() {
			return Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
		}

		// Seconds since 1970-01-01 UTC.
		public string GenerateTimeStamp() {
			return DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString(CultureInfo.InvariantCulture);
		}

		// RFC 3986: unreserved characters kept, every other UTF-8 byte as %XX in upper case.
		public static string UrlEncode(string value) {
			if (value == null) return "";
			var s = new StringBuilder();
			foreach (byte b in Encoding.UTF8.GetBytes(value)) {
				if (b < 128 && Unreserved.IndexOf((char)b) >= 0) s.Append((char)b);
				else s.Append('%').Append(b.ToString("X2"));
			}
			return s.ToString();
		}

		// normalizedUrl is scheme://host[:port]/path; normalizedRequestParameters is the encoded,
		// sorted name=value list (oauth_* and the url's query) joined with '&', without the signature.
		public string GenerateSignature(Uri url, string consumerKey, string consumerSecret, string token,
			string tokenSecret, string httpMethod, string timeStamp, string nonce, string verifier, string callback,
			out string normalizedUrl, out string normalizedRequestParameters) {
			var pairs = new List<KeyValuePair<string, string>>();
			string query = url.Query;
			if (query.StartsWith("?")) query = query.Substring(1);
			foreach (string part in query.Split('&')) {
				if (part.Length == 0) continue;
				int eq = part.IndexOf('=');
				string name = eq < 0 ? part : part.Substring(0, eq);
				string value = eq < 0 ? "" : part.Substring(eq + 1);
				Add(pairs, Decode(name), Decode(value));
			}
			Add(pairs, "oauth_consumer_key", consumerKey ?? "");
			Add(pairs, "oauth_nonce", nonce);
			Add(pairs, "oauth_signature_method", "HMAC-SHA1");
			Add(pairs, "oauth_timestamp", timeStamp);
			Add(pairs, "oauth_version", "1.0");
			if (!string.IsNullOrEmpty(token)) Add(pairs, "oauth_token", token);
			if (!string.IsNullOrEmpty(verifier)) Add(pairs, "oauth_verifier", verifier);
			if (!string.IsNullOrEmpty(callback)) Add(pairs, "oauth_callback", callback);
			pairs.Sort((a, b) => {
				int c = string.CompareOrdinal(a.Key, b.Key);
				return c != 0 ? c : string.CompareOrdinal(a.Value, b.Value);
			});
			var ps = new StringBuilder();
			foreach (var p in pairs) {
				if (ps.Length > 0) ps.Append('&');
				ps.Append(p.Key).Append('=').Append(p.Value);
			}
			normalizedRequestParameters = ps.ToString();

			normalizedUrl = url.Scheme.ToLowerInvariant() + "://" + url.Host.ToLowerInvariant();
			if (!url.IsDefaultPort) normalizedUrl += ":" + url.Port.ToString(CultureInfo.InvariantCulture);
			normalizedUrl += url.AbsolutePath;

			string baseString = (httpMethod ?? "GET").ToUpperInvariant() + "&" + UrlEncode(normalizedUrl)
				+ "&" + UrlEncode(normalizedRequestParameters);
			string key = UrlEncode(consumerSecret) + "&" + UrlEncode(tokenSecret);
			using (var hmac = new HMACSHA1(Encoding.ASCII.GetBytes(key)))
				return Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(baseString)));
		}

		// Stores the pair already percent-encoded, which is also the form it is sorted in.
		static void Add(List<KeyValuePair<string, string>> pairs, string name, string value) {
			pairs.Add(new KeyValuePair<string, string>(UrlEncode(name), UrlEncode(value)));
		}

		// Query strings are form-encoded: '+' is a space.
		static string Decode(string s) {
			return Uri.UnescapeDataString(s.Replace('+', ' '));
		}
	}
}
