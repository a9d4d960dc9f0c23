// Stand-in for the cloud folder service that Dropbox.cs talks to (its HTTP API at api.dropboxapi.com,
// content.dropboxapi.com and notify.dropboxapi.com, and the sign-in's token exchange): a server on 127.0.0.1 that
// keeps a folder on disk as the team's folder ("/Team") and answers the calls the game makes with the service's JSON,
// doing the real work on that folder. The sign-in is a plain stand-in: one token of its own, handed out for one code.
//   mono CloudFolder.exe FOLDER [PORT] [TEAM]    (then start the game with the WWW_HOSTS it prints)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using LitJson;

namespace CloudFolder
{
	public class Server : IDisposable
	{
		public const string Account = "dbid:local-designer", SharedFolderId = "1";
		public static readonly string[] HostNames = { "api.dropboxapi.com", "content.dropboxapi.com", "notify.dropboxapi.com", "www.dropbox.com" };
		public readonly string folder, team, token, code, address;
		readonly HttpListener listener = new HttpListener();
		// What each cursor saw: the listed folder, whether below it, and each entry's disk path with its size and time.
		readonly Dictionary<string, Tuple<string, bool, Dictionary<string, string>>> cursors = new Dictionary<string, Tuple<string, bool, Dictionary<string, string>>>();
		volatile bool stopped;

		public static int Main(string[] args)
		{
			var s = new Server(args.Length > 0 ? args[0] : "cloud", args.Length > 1 ? int.Parse(args[1]) : 8765, args.Length > 2 ? args[2] : "Team");
			Console.WriteLine("cloud folder " + s.folder + " as /" + s.team + " at " + s.address);
			Console.WriteLine("token: " + s.token + "  (sign-in code: " + s.code + ")");
			Console.WriteLine("WWW_HOSTS=" + string.Join(",", HostNames.Select(h => h + "=" + s.address)));
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}

		public Server(string folder, int port = 0, string team = "Team", string token = "cloudfolder-token", string code = "cloudfolder-code")
		{
			this.folder = Path.GetFullPath(folder).TrimEnd('/');
			Directory.CreateDirectory(this.folder);
			this.team = team;
			this.token = token;
			this.code = code;
			if (port == 0)
			{
				var free = new TcpListener(IPAddress.Loopback, 0);
				free.Start();
				port = ((IPEndPoint)free.LocalEndpoint).Port;
				free.Stop();
			}
			address = "http://127.0.0.1:" + port;
			listener.Prefixes.Add(address + "/");
			listener.Start();
			new Thread(() =>
			{
				while (!stopped)
				{
					HttpListenerContext c;
					try { c = listener.GetContext(); } catch (Exception) { break; }
					new Thread(() => Handle(c)) { IsBackground = true }.Start();
				}
			}) { IsBackground = true }.Start();
		}

		public void Dispose() { stopped = true; listener.Close(); }

		void Handle(HttpListenerContext c)
		{
			try
			{
				string call = c.Request.Url.AbsolutePath;
				var data = new MemoryStream();
				c.Request.InputStream.CopyTo(data);
				string body = Encoding.UTF8.GetString(data.ToArray());
				if (call == "/oauth2/authorize") { Reply(c, 200, "text/plain", Encoding.UTF8.GetBytes("code: " + code + "\n")); return; }
				if (call == "/oauth2/token") { Token(c, body); return; }
				JsonData arg = call.EndsWith("/download") || call.EndsWith("/upload") ? JsonMapper.ToObject(c.Request.Headers["Dropbox-API-Arg"])
					: body.Trim() == "" ? new JsonData() : JsonMapper.ToObject(body);
				if (call == "/2/files/list_folder/longpoll") { Longpoll(c, arg); return; }
				if (c.Request.Headers["Authorization"] != "Bearer " + token) { Error(c, 401, "invalid_access_token"); return; }
				switch (call)
				{
					case "/2/users/get_current_account": Json(c, Person(true)); break;
					case "/2/users/get_account_batch":
						var ids = new List<string>();
						foreach (JsonData id in arg["account_ids"]) ids.Add((string)id);
						string unknown = ids.FirstOrDefault(id => id != Account);
						if (unknown != null) Error(c, 400, "no_account", unknown);
						else Json(c, ids.Select(id => (object)Person(false)).ToList());
						break;
					case "/2/sharing/list_mountable_folders": Json(c, Obj("entries", new List<object> { TeamFolder() })); break;
					case "/2/files/list_folder": ListFolder(c, Disk((string)arg["path"]), arg.ContainsKey("recursive") && (bool)arg["recursive"]); break;
					case "/2/files/list_folder/continue": Continue(c, (string)arg["cursor"]); break;
					case "/2/files/download": Download(c, Disk((string)arg["path"])); break;
					case "/2/files/upload": Upload(c, Disk((string)arg["path"]), arg, data.ToArray()); break;
					case "/2/files/delete_v2": Delete(c, Disk((string)arg["path"])); break;
					default: Reply(c, 404, "text/plain", Encoding.UTF8.GetBytes("Unknown API function: " + call)); break;
				}
			}
			catch (Exception e)
			{
				try { Reply(c, 400, "text/plain", Encoding.UTF8.GetBytes("Error in call to API function: " + e.Message)); } catch (Exception) { }
			}
		}

		// The sign-in's last step: the one code gives the one token.
		void Token(HttpListenerContext c, string form)
		{
			var f = form.Split('&').Select(p => p.Split(new[] { '=' }, 2)).Where(p => p.Length == 2)
				.ToDictionary(p => p[0], p => Uri.UnescapeDataString(p[1].Replace('+', ' ')));
			string got;
			// The code may be exchanged any number of times here, whereas the service accepts an
			// authorization code only once.
			if (f.TryGetValue("grant_type", out got) && got == "authorization_code" && f.TryGetValue("code", out got) && got == code)
				Json(c, Obj("access_token", token, "token_type", "bearer", "uid", "1", "account_id", Account));
			else
				Json(c, Obj("error", "invalid_grant", "error_description", "code doesn't exist or has expired"), 400);
		}

		// The disk path of a cloud path under the team folder, each part matched without regard to case as the
		// service does; null for a path outside it.
		string Disk(string cloud)
		{
			var parts = cloud.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0 || !parts[0].Equals(team, StringComparison.OrdinalIgnoreCase) || parts.Any(p => p == "." || p == "..")) return null;
			string d = folder;
			foreach (var part in parts.Skip(1))
			{
				string next = Directory.Exists(d) ? Directory.GetFileSystemEntries(d).FirstOrDefault(e => Path.GetFileName(e).Equals(part, StringComparison.OrdinalIgnoreCase)) : null;
				d = next ?? Path.Combine(d, part);
			}
			return d;
		}

		string Cloud(string disk) { return "/" + team + disk.Substring(folder.Length).Replace('\\', '/'); }

		Dictionary<string, object> Meta(string disk)
		{
			string cloud = Cloud(disk);
			bool file = File.Exists(disk);
			var m = Obj(".tag", file ? "file" : "folder", "name", disk == folder ? team : Path.GetFileName(disk), "path_lower", cloud.ToLowerInvariant(),
				"path_display", cloud, "id", "id:" + Hex(SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(cloud.ToLowerInvariant()))).Substring(0, 16));
			if (!file)
			{
				m["sharing_info"] = Obj("read_only", false, "parent_shared_folder_id", SharedFolderId, "traverse_only", false, "no_access", false);
				return m;
			}
			var fi = new FileInfo(disk);
			m["client_modified"] = m["server_modified"] = fi.LastWriteTimeUtc.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'");
			m["rev"] = fi.LastWriteTimeUtc.Ticks.ToString("x");
			m["size"] = fi.Length;
			m["content_hash"] = ContentHash(disk);
			m["sharing_info"] = Obj("read_only", false, "parent_shared_folder_id", SharedFolderId, "modified_by", Account);
			m["is_downloadable"] = true;
			return m;
		}

		// The service's documented content hash: SHA-256 of each 4 MiB block, then SHA-256 of those hashes in a row.
		public static string ContentHash(string file)
		{
			var blocks = new MemoryStream();
			using (var s = File.OpenRead(file))
			{
				var block = new byte[4 * 1024 * 1024];
				while (true)
				{
					int n = 0, got;
					while (n < block.Length && (got = s.Read(block, n, block.Length - n)) > 0) n += got;
					if (n == 0) break;
					blocks.Write(SHA256.Create().ComputeHash(block, 0, n), 0, 32);
				}
			}
			return Hex(SHA256.Create().ComputeHash(blocks.ToArray()));
		}

		static IEnumerable<string> Entries(string dir, bool recursive)
		{
			foreach (var e in Directory.GetFileSystemEntries(dir).OrderBy(e => e, StringComparer.Ordinal))
			{
				yield return e;
				if (recursive && Directory.Exists(e)) foreach (var x in Entries(e, true)) yield return x;
			}
		}

		static Dictionary<string, string> Snapshot(string dir, bool recursive)
		{
			try { return Entries(dir, recursive).ToDictionary(e => e, e => File.Exists(e) ? new FileInfo(e).Length + ":" + File.GetLastWriteTimeUtc(e).Ticks : "folder"); }
			catch (IOException) { return new Dictionary<string, string>(); }
		}

		static bool Same(Dictionary<string, string> a, Dictionary<string, string> b)
		{
			string v;
			return a.Count == b.Count && a.All(p => b.TryGetValue(p.Key, out v) && v == p.Value);
		}

		void ListFolder(HttpListenerContext c, string dir, bool recursive)
		{
			if (dir == null || !Directory.Exists(dir)) { Error(c, 409, File.Exists(dir) ? "path/not_folder" : "path/not_found"); return; }
			var seen = Snapshot(dir, recursive);
			Listing(c, dir, recursive, seen, seen.Keys.Select(e => (object)Meta(e)).ToList());
		}

		// The changes since the cursor's listing: what is new or changed, and what was deleted.
		void Continue(HttpListenerContext c, string cursor)
		{
			Tuple<string, bool, Dictionary<string, string>> was;
			lock (cursors) if (!cursors.TryGetValue(cursor, out was)) { Error(c, 409, "reset"); return; }
			var seen = Snapshot(was.Item1, was.Item2);
			string v;
			var entries = was.Item3.Keys.Where(e => !seen.ContainsKey(e)).Select(e => (object)Obj(".tag", "deleted", "name", Path.GetFileName(e), "path_lower", Cloud(e).ToLowerInvariant(), "path_display", Cloud(e)))
				.Concat(seen.Where(p => !was.Item3.TryGetValue(p.Key, out v) || v != p.Value).Select(p => (object)Meta(p.Key))).ToList();
			Listing(c, was.Item1, was.Item2, seen, entries);
		}

		void Listing(HttpListenerContext c, string dir, bool recursive, Dictionary<string, string> seen, List<object> entries)
		{
			string cursor = Guid.NewGuid().ToString("N");
			// Cursors live only in memory, so after a restart every old cursor answers reset,
			// unlike the service's cursors.
			lock (cursors) cursors[cursor] = Tuple.Create(dir, recursive, seen);
			// Every listing comes back in one page, whereas the service may return has_more true
			// and expect list_folder/continue.
			Json(c, Obj("entries", entries, "cursor", cursor, "has_more", false));
		}

		// Holds the call until something under the cursor's folder changes, or for its timeout (30 s to 480 s).
		void Longpoll(HttpListenerContext c, JsonData arg)
		{
			Tuple<string, bool, Dictionary<string, string>> was;
			lock (cursors) if (!cursors.TryGetValue((string)arg["cursor"], out was)) { Error(c, 409, "reset"); return; }
			int timeout = arg.ContainsKey("timeout") ? Math.Min(480, Math.Max(30, (int)arg["timeout"])) : 30;
			var end = DateTime.UtcNow.AddSeconds(timeout);
			bool changes = false;
			while (!stopped && DateTime.UtcNow < end && !(changes = !Same(was.Item3, Snapshot(was.Item1, was.Item2)))) Thread.Sleep(100);
			if (!stopped) Json(c, Obj("changes", changes));
		}

		void Download(HttpListenerContext c, string disk)
		{
			if (disk == null || !File.Exists(disk)) { Error(c, 409, Directory.Exists(disk) ? "path/not_file" : "path/not_found"); return; }
			c.Response.Headers["Dropbox-API-Result"] = JsonMapper.ToJson(Meta(disk));
			Reply(c, 200, "application/octet-stream", File.ReadAllBytes(disk));
		}

		void Upload(HttpListenerContext c, string disk, JsonData arg, byte[] data)
		{
			// A mode of update simply overwrites here and its rev is never compared, whereas the
			// service answers a conflict when the rev no longer matches.
			string mode = !arg.ContainsKey("mode") ? "add" : arg["mode"].IsString ? (string)arg["mode"] : (string)arg["mode"][".tag"];
			if (disk == null || disk == folder) { Error(c, 409, "path/malformed_path"); return; }
			if (Directory.Exists(disk)) { Error(c, 409, "path/conflict/folder"); return; }
			if (mode == "add" && File.Exists(disk) && !File.ReadAllBytes(disk).SequenceEqual(data)) { Error(c, 409, "path/conflict/file"); return; }
			Directory.CreateDirectory(Path.GetDirectoryName(disk));
			// No size limit is checked here, whereas the service refuses a single upload call over
			// 150 MiB.
			File.WriteAllBytes(disk, data);
			Json(c, Meta(disk));
		}

		void Delete(HttpListenerContext c, string disk)
		{
			if (disk == folder) { Error(c, 409, "path_write/team_folder"); return; }
			if (disk == null || !File.Exists(disk) && !Directory.Exists(disk)) { Error(c, 409, "path_lookup/not_found"); return; }
			var meta = Meta(disk);
			if (File.Exists(disk)) File.Delete(disk); else Directory.Delete(disk, true);
			Json(c, Obj("metadata", meta));
		}

		Dictionary<string, object> Person(bool full)
		{
			var p = Obj("account_id", Account, "name", Obj("given_name", "Local", "surname", "Designer", "familiar_name", "Local", "display_name", "Local Designer",
				"abbreviated_name", "LD"), "email", "designer@localhost", "email_verified", true, "disabled", false, "team_member_id", "dbmid:local-designer");
			if (!full) p["is_teammate"] = true;
			else foreach (var x in Obj("locale", "en", "is_paired", false, "account_type", Obj(".tag", "business"), "team", Obj("id", "dbtid:local", "name", team),
				"root_info", Obj(".tag", "team", "root_namespace_id", "2", "home_namespace_id", "3"))) p[x.Key] = x.Value;
			return p;
		}

		Dictionary<string, object> TeamFolder()
		{
			return Obj("access_type", Obj(".tag", "editor"), "is_inside_team_folder", false, "is_team_folder", true, "owner_team", Obj("id", "dbtid:local", "name", team),
				"path_lower", "/" + team.ToLowerInvariant(), "name", team, "policy", Obj("acl_update_policy", Obj(".tag", "editors"), "shared_link_policy", Obj(".tag", "anyone")),
				"shared_folder_id", SharedFolderId, "time_invited", "2020-01-01T00:00:00Z", "access_inheritance", Obj(".tag", "inherit"));
		}

		// An endpoint's error as the service writes it: "path/not_found" is {".tag": "path", "path": {".tag": "not_found"}}.
		void Error(HttpListenerContext c, int status, string tags, string value = null)
		{
			var parts = tags.Split('/');
			object error = value;
			for (int i = parts.Length - 1; i >= 0; i--)
			{
				var e = Obj(".tag", parts[i]);
				if (error != null) e[parts[i]] = error;
				error = e;
			}
			Json(c, Obj("error_summary", tags + "/.", "error", error), status);
		}

		static Dictionary<string, object> Obj(params object[] pairs)
		{
			var d = new Dictionary<string, object>();
			for (int i = 0; i < pairs.Length; i += 2) d[(string)pairs[i]] = pairs[i + 1];
			return d;
		}

		static string Hex(byte[] data) { return string.Concat(data.Select(b => b.ToString("x2"))); }

		void Json(HttpListenerContext c, object value, int status = 200)
		{
			Reply(c, status, "application/json", Encoding.UTF8.GetBytes(JsonMapper.ToJson(value)));
		}

		static void Reply(HttpListenerContext c, int status, string type, byte[] data)
		{
			c.Response.StatusCode = status;
			c.Response.ContentType = type;
			c.Response.ContentLength64 = data.Length;
			c.Response.OutputStream.Write(data, 0, data.Length);
			c.Response.Close();
		}
	}
}
