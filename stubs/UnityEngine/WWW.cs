// Stands in for the engine's WWW and WWWForm (HTTP requests, run on a background task).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine {
	public class WWW {
		static readonly HttpClient client = new HttpClient();

		readonly Task task;
		string err;
		string body = "";
		Dictionary<string, string> headersIn = new Dictionary<string, string>();

		public WWW(string url) {
			task = Run(new HttpRequestMessage(HttpMethod.Get, url));
		}

		public WWW(string url, byte[] postData, Hashtable headers) {
			var request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url);
			if (postData != null) request.Content = new ByteArrayContent(postData);
			if (headers != null) {
				foreach (DictionaryEntry h in headers) {
					string key = h.Key.ToString(), value = h.Value?.ToString() ?? "";
					if (key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) {
						if (request.Content != null) request.Content.Headers.TryAddWithoutValidation(key, value);
					} else {
						request.Headers.TryAddWithoutValidation(key, value);
					}
				}
			}
			task = Run(request);
		}

		Task Run(HttpRequestMessage request) {
			return Task.Run(async () => {
				try {
					using (HttpResponseMessage response = await client.SendAsync(request)) {
						string status = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
						var got = new Dictionary<string, string>();
						foreach (var h in response.Headers) got[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
						foreach (var h in response.Content.Headers) got[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
						got["STATUS"] = status;
						string text = await response.Content.ReadAsStringAsync();
						headersIn = got;
						body = text;
						err = response.IsSuccessStatusCode ? null : status;
					}
				} catch (Exception e) {
					err = e.Message;
				}
			});
		}

		public bool isDone => task.IsCompleted;
		public string error => isDone ? err : null;
		public string text => isDone ? body : "";
		public Dictionary<string, string> responseHeaders => isDone ? headersIn : new Dictionary<string, string>();
	}

	public class WWWForm {
		readonly StringBuilder fields = new StringBuilder();

		public void AddField(string fieldName, string value) {
			if (fields.Length > 0) fields.Append('&');
			fields.Append(Uri.EscapeDataString(fieldName)).Append('=').Append(Uri.EscapeDataString(value ?? ""));
		}

		public byte[] data => Encoding.UTF8.GetBytes(fields.ToString());

		public Hashtable headers {
			get {
				var h = new Hashtable();
				h["Content-Type"] = "application/x-www-form-urlencoded";
				return h;
			}
		}
	}
}
