// Stand-in for the Unity engine's WWW: reads file:// URLs and local paths for real, and sends HTTP for real, in
// the background as Unity does (a coroutine that yields the WWW waits for isDone; since frames here take no real
// time, a look at isDone gives a request in flight up to one frame's time, 1/60 s, to finish).
// A host name listed in WWW.hosts (or in the environment variable WWW_HOSTS, "name=http://127.0.0.1:port,...")
// is sent to that address on this machine instead.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace UnityEngine
{
	public sealed class WWW : IDisposable
	{
		public static readonly Dictionary<string, string> hosts = new Dictionary<string, string>();
		static bool envRead;
		public string url { get; private set; }
		readonly System.Threading.ManualResetEventSlim done = new System.Threading.ManualResetEventSlim();
		public bool isDone { get { return done.Wait(16); } }
		public string error { get; private set; }
		public byte[] bytes { get; private set; }
		public Dictionary<string, string> responseHeaders { get; private set; }
		public string text { get { return bytes == null ? "" : System.Text.Encoding.UTF8.GetString(bytes); } }

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			responseHeaders = new Dictionary<string, string>();
			if (url.StartsWith("http://") || url.StartsWith("https://"))
			{
				string to = Redirect(url);
				new System.Threading.Thread(() => Load(to, postData, headers)) { IsBackground = true }.Start();
			}
			else Load(url, postData, headers);
		}

		void Load(string address, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				if (url.StartsWith("http://") || url.StartsWith("https://")) Send(address, postData, headers);
				else bytes = File.ReadAllBytes(url.StartsWith("file://") ? Uri.UnescapeDataString(url.Substring(7)) : url);
			}
			catch (WebException e)
			{
				error = e.Response is HttpWebResponse r ? (int)r.StatusCode + " " + r.StatusDescription : e.Message;
				if (e.Response != null) Read(e.Response);
			}
			catch (Exception e) { error = e.Message; bytes = new byte[0]; }
			done.Set();
		}

		static string Redirect(string url)
		{
			if (!envRead)
			{
				envRead = true;
				foreach (var pair in (Environment.GetEnvironmentVariable("WWW_HOSTS") ?? "").Split(','))
				{
					int eq = pair.IndexOf('=');
					if (eq > 0) hosts[pair.Substring(0, eq).Trim()] = pair.Substring(eq + 1).Trim();
				}
			}
			var u = new Uri(url);
			string to;
			return hosts.TryGetValue(u.Host, out to) ? to.TrimEnd('/') + u.PathAndQuery : url;
		}

		void Send(string address, byte[] postData, Dictionary<string, string> headers)
		{
			var req = (HttpWebRequest)WebRequest.Create(address);
			req.ServicePoint.ConnectionLimit = 64; // Unity does not queue a host's requests two at a time
			req.Method = postData != null ? "POST" : "GET";
			if (headers != null)
				foreach (var h in headers)
				{
					if (h.Key == "Content-Type") { if (h.Value != "") req.ContentType = h.Value; }
					else req.Headers[h.Key] = h.Value;
				}
			if (postData != null)
			{
				req.ContentLength = postData.Length;
				using (var s = req.GetRequestStream()) s.Write(postData, 0, postData.Length);
			}
			using (var resp = req.GetResponse()) Read(resp);
		}

		void Read(WebResponse resp)
		{
			foreach (string k in resp.Headers.AllKeys) responseHeaders[k.ToUpperInvariant()] = resp.Headers[k];
			if (resp is HttpWebResponse h) responseHeaders["STATUS"] = "HTTP/" + h.ProtocolVersion + " " + (int)h.StatusCode + " " + h.StatusDescription;
			using (var s = resp.GetResponseStream())
			using (var ms = new MemoryStream()) { s.CopyTo(ms); bytes = ms.ToArray(); }
		}

		public void Dispose() { }
	}
}
