// Stand-in for the game's servers (login, game, warsim, map editor, bundle downloads): one small HTTP program.
//   dotnet run --project stubs/GameServer -- <port> [stateFile]
// Listens on http://+:<port>/ (else http://*:<port>/) and answers for any host name, so the client's
// http://login.example/ reaches it through the standard http_proxy variable:
//   POST /login.php, /game.php, /warsim.php, /mapeditor.php  (form: uuid, order — both Aes-encrypted "value:unixtime" —,
//                                                              version, and the order's own fields)
//   GET  /bundles/<name>                                       (zip of src/Assets/Bundles/<name>/)
// State file: the 2nd argument, else env GAMESERVER_STATE, else gameserver-state.json in the current folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace GameServer
{
	/// <summary>Decryption with the game's own Aes (src/.../Network/Aes.cs, linked into this program).</summary>
	public static class Crypto
	{
		/// <summary>The plain text, or null if it does not decrypt.</summary>
		public static string Decrypt(string cipher)
		{
			if (string.IsNullOrEmpty(cipher)) return null;
			foreach (string c in new[] { cipher, cipher.Replace(' ', '+') })
			{
				try
				{
					string plain = Aes.DecryptString(c);
					if (!string.IsNullOrEmpty(plain)) return plain;
				}
				catch (Exception) { }
			}
			return null;
		}

		/// <summary>A header field "value:unixtime" decrypted, without its time suffix; null if it does not decrypt.</summary>
		public static string DecryptStamped(string cipher)
		{
			string plain = Decrypt(cipher);
			if (plain == null) return null;
			int colon = plain.LastIndexOf(':');
			return colon >= 0 ? plain.Substring(0, colon) : plain;
		}
	}

	public static class Server
	{
		static readonly string[] Scripts = { "login.php", "game.php", "warsim.php", "mapeditor.php" };
		static readonly object Gate = new object();
		static ServerState state;
		static readonly JsonSerializerOptions JsonOut = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		public static int Now() { return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }

		public static int Main(string[] args)
		{
			if (args.Length < 1 || !int.TryParse(args[0], out int port) || port <= 0 || port > 65535)
			{
				Console.Error.WriteLine("usage: GameServer <port> [stateFile]");
				return 2;
			}
			string statePath = args.Length > 1 ? args[1]
				: Environment.GetEnvironmentVariable("GAMESERVER_STATE") is string env && env != "" ? env
				: "gameserver-state.json";
			statePath = Path.GetFullPath(statePath);
			state = ServerState.Load(statePath);

			var listener = Start(port);
			if (listener == null) return 1;
			Console.WriteLine("GameServer: listening on port " + port + ", src " + GameData.SrcDir + ", state " + statePath);

			while (listener.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = listener.GetContext(); }
				catch (Exception) { break; }
				Task.Run(() => Handle(ctx));
			}
			return 0;
		}

		static HttpListener Start(int port)
		{
			foreach (string host in new[] { "+", "*" })
			{
				var l = new HttpListener();
				l.Prefixes.Add("http://" + host + ":" + port + "/");
				try { l.Start(); return l; }
				catch (Exception e)
				{
					Console.Error.WriteLine("GameServer: cannot listen on http://" + host + ":" + port + "/: " + e.Message);
					l.Close();
				}
			}
			return null;
		}

		static void Handle(HttpListenerContext ctx)
		{
			var req = ctx.Request;
			try
			{
				string path = req.Url.AbsolutePath.Trim('/');
				string host = req.Headers["Host"];
				if (string.IsNullOrEmpty(host)) host = req.Url.Authority;

				if (req.HttpMethod == "GET" && path.StartsWith("bundles/"))
				{
					string name = path.Substring("bundles/".Length);
					byte[] zip = GameData.BundleZip(name);
					Console.WriteLine("GameServer: GET bundles/" + name + " (" + zip.Length + " bytes)");
					Send(ctx, 200, "application/zip", zip);
					return;
				}
				if (req.HttpMethod == "POST" && Scripts.Contains(path))
				{
					string body;
					using (var sr = new StreamReader(req.InputStream, Encoding.UTF8)) body = sr.ReadToEnd();
					var form = ParseForm(req.ContentType, body);
					foreach (var kv in ParseUrlEncoded(req.Url.Query.TrimStart('?'))) form.TryAdd(kv.Key, kv.Value);
					string json = Answer(path, host, form);
					Send(ctx, 200, "application/json; charset=utf-8", json);
					return;
				}
				Send(ctx, 404, "text/plain", "not found");
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("GameServer: " + e);
				try { Send(ctx, 500, "text/plain", "server error"); } catch (Exception) { }
			}
		}

		/// <summary>The JSON answer to one order request.</summary>
		static string Answer(string path, string host, Dictionary<string, string> form)
		{
			string uuid = Crypto.DecryptStamped(form.GetValueOrDefault("uuid"));
			if (string.IsNullOrEmpty(uuid)) return Error(path, "?", 100);
			string order = Crypto.DecryptStamped(form.GetValueOrDefault("order"));
			if (string.IsNullOrEmpty(order)) return Error(path, "?", 101);
			if (!Orders.Table.TryGetValue(order, out var handler)) return Error(path, order, 99);

			lock (Gate)
			{
				var r = new Req { Order = order, Uuid = uuid, Host = host, Path = path, Form = form, State = state, Now = Now() };
				JsonObject result;
				try { result = handler(r); }
				catch (Exception e)
				{
					Console.Error.WriteLine("GameServer: order " + order + " failed: " + e);
					return Error(path, order, 98);
				}
				if (r.Changed) state.Save();
				Console.WriteLine("GameServer: " + path + " " + order + " -> ret " + (result["ret"]?.ToString() ?? "-"));
				return new JsonObject { ["error"] = 0, ["result"] = result }.ToJsonString(JsonOut);
			}
		}

		static string Error(string path, string order, int code)
		{
			Console.WriteLine("GameServer: " + path + " " + order + " -> error " + code);
			return "{\"error\":" + code + "}";
		}

		// ---- forms ----

		static Dictionary<string, string> ParseForm(string contentType, string body)
		{
			if (contentType != null && contentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
			{
				var form = new Dictionary<string, string>();
				var m = Regex.Match(contentType, "boundary=\"?([^\";]+)\"?");
				if (!m.Success) return form;
				foreach (string part in body.Split("--" + m.Groups[1].Value))
				{
					int split = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
					if (split < 0) continue;
					var name = Regex.Match(part.Substring(0, split), "name=\"([^\"]*)\"");
					if (!name.Success) continue;
					string value = part.Substring(split + 4);
					if (value.EndsWith("\r\n")) value = value.Substring(0, value.Length - 2);
					form[name.Groups[1].Value] = value;
				}
				return form;
			}
			return ParseUrlEncoded(body);
		}

		static Dictionary<string, string> ParseUrlEncoded(string text)
		{
			var form = new Dictionary<string, string>();
			foreach (string pair in (text ?? "").Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = pair.IndexOf('=');
				string k = eq < 0 ? pair : pair.Substring(0, eq);
				string v = eq < 0 ? "" : pair.Substring(eq + 1);
				form[Unescape(k)] = Unescape(v);
			}
			return form;
		}

		static string Unescape(string s) { return Uri.UnescapeDataString(s.Replace('+', ' ')); }

		static void Send(HttpListenerContext ctx, int status, string type, string text) { Send(ctx, status, type, Encoding.UTF8.GetBytes(text)); }

		static void Send(HttpListenerContext ctx, int status, string type, byte[] bytes)
		{
			var res = ctx.Response;
			res.StatusCode = status;
			res.ContentType = type;
			res.ContentLength64 = bytes.Length;
			res.OutputStream.Write(bytes, 0, bytes.Length);
			res.OutputStream.Close();
		}
	}
}
