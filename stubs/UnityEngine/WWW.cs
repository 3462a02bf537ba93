// Stand-in for UnityEngine.WWW and WWWForm (Unity engine), written for this project's callers: real HTTP through HttpClient.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	// GET (url) or POST of url-encoded form data (url, postData); runs in the background, isDone when answered.
	// The standard http_proxy variable is honoured, so a stand-in server can answer for any host name.
	public class WWW : IDisposable
	{
		static HttpClient s_Client;
		static string s_Proxy;

		// One client per value of http_proxy (read at each request, so a host can point it at another server).
		static HttpClient Client
		{
			get
			{
				lock (typeof(WWW))
				{
					string proxy = Environment.GetEnvironmentVariable("http_proxy") ?? "";
					if (s_Client == null || proxy != s_Proxy)
					{
						s_Proxy = proxy;
						HttpClientHandler handler = new HttpClientHandler();
						if (proxy.Length > 0) handler.Proxy = new System.Net.WebProxy(proxy);
						s_Client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(60) };
					}
					return s_Client;
				}
			}
		}

		readonly string m_Url;
		volatile bool m_Done;
		byte[] m_Bytes;
		string m_Error;

		public WWW(string url) : this(url, null) { }

		public WWW(string url, byte[] postData)
		{
			m_Url = url;
			Run(postData);
		}

		async void Run(byte[] postData)
		{
			try
			{
				HttpResponseMessage response;
				if (postData == null)
				{
					response = await Client.GetAsync(m_Url).ConfigureAwait(false);
				}
				else
				{
					ByteArrayContent content = new ByteArrayContent(postData);
					content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
					response = await Client.PostAsync(m_Url, content).ConfigureAwait(false);
				}
				using (response)
				{
					m_Bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					if (!response.IsSuccessStatusCode) m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				m_Error = e.InnerException != null ? e.Message + " (" + e.InnerException.Message + ")" : e.Message;
				m_Bytes = new byte[0];
			}
			m_Done = true;
		}

		public string url { get { return m_Url; } }
		public bool isDone { get { return m_Done; } }
		public float progress { get { return m_Done ? 1f : 0f; } }

		// null when the answer came with a 2xx status.
		public string error { get { return m_Done ? m_Error : null; } }
		public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }
		public string text { get { return m_Done ? TextAsset.Decode(m_Bytes) : ""; } }

		public void Dispose() { }
	}

	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, i.ToString())); }

		// name=value&... with both escaped.
		public byte[] data
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				foreach (KeyValuePair<string, string> f in m_Fields)
				{
					if (sb.Length > 0) sb.Append('&');
					sb.Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value));
				}
				return Encoding.UTF8.GetBytes(sb.ToString());
			}
		}
	}
}
