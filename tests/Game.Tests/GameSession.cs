using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using GamePlayer;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The program as it is joined: the servers' stand-in in its own process, the game booted through Player's Boot
// and driven with the commands a user types.
public sealed class GameSession : IDisposable
{
	/// <summary>
	/// Found once from this source file's path at compile time, so it is the folder holding
	/// Game.csproj, not the build output folder.
	/// </summary>
	static readonly string root = FindRoot();
	readonly Process server;
	/// <summary>
	/// A new folder per session holds the server's state file, the cache and the prefs, so no
	/// session sees another's data.
	/// </summary>
	readonly string dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

	// A returning player's device (every tutorial cleared); the account has a nickname, so the program goes straight
	// to the home base.
	public static GameSession AtHomeBase()
	{
		var game = new GameSession("Commander", ReturningDevice());
		// Booting to the home base gets 40 s instead of the default 20. The scene name alone is
		// not enough; the HUD must also exist.
		game.WaitFor(() => Application.loadedLevelName == "Defense" && game.Shows("UI Root/UI"), 40);
		return game;
	}

	// A returning player's device's prefs: terms agreed, guest sign-in, bundles confirmed and every tutorial cleared
	// but the given ones.
	public static string[] ReturningDevice(params string[] openTutorials)
	{
		// Example: ReturningDevice("X") stores every "Tutorial_" + name from tutorial.xml except
		// Tutorial_X.
		return System.Xml.Linq.XDocument.Load(Path.Combine(root, "src/Assets/Bundles/xml/tutorial.xml")).Root.Elements()
			.Select(e => e.Attribute("tutorial_name").Value).Where(n => !openTutorials.Contains(n)).Select(n => "Tutorial_" + n)
			.Concat(new[] { "ConfirmContract", "SignInMode", "ConfirmDownload" }).ToArray();
	}

	public GameSession(string nickname = "", params string[] prefs)
	{
		Directory.CreateDirectory(dir);
		int port = FreePort();
		var start = new ProcessStartInfo("dotnet", "\"" + ServerDll() + "\" " + port + " \"" + Path.Combine(dir, "state.json") + "\"")
		{
			WorkingDirectory = root, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true,
		};
		start.Environment["GAMESERVER_NICKNAME"] = nickname;
		server = Process.Start(start);
		// Blocks until the server's first line says it is listening, so the game's first request
		// never meets a server that is still starting.
		Assert.Contains("listening", server.StandardOutput.ReadLine());
		// The rest of both streams is drained so a full pipe never stalls the server.
		System.Threading.Tasks.Task.Run(() => server.StandardOutput.ReadToEnd());
		System.Threading.Tasks.Task.Run(() => server.StandardError.ReadToEnd());
		// These variables are process-wide, like the static holders and prefs, which is why test
		// parallelization is disabled for the assembly.
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
		Environment.SetEnvironmentVariable("GAME_CACHE_DIR", Path.Combine(dir, "cache"));
		ClearDataHolders();
		EngineHost.PlayerPrefsFolder = Path.Combine(dir, "prefs");
		EngineHost.ResourcesRoot = Path.Combine(root, "src/Assets/Resources");
		// The prefs folder must be set before these writes so they land in this session's folder.
		// ConfirmDownload is stored as 2, every other key as 1.
		foreach (string key in prefs) PlayerPrefs.SetInt(key, key == "ConfirmDownload" ? 2 : 1);
		// Boot comes last, after the server, environment, data holders and prefs are ready.
		Boot.Start();
	}

	// Each session is a new start of the app: its data holders (static) begin empty.
	public static void ClearDataHolders()
	{
		foreach (var t in new[] { typeof(GenericSingleton<UserInfo>), typeof(GenericSingleton<AppInfo>), typeof(GenericSingleton<PlayInfo>), typeof(GenericSingleton<VisitInfo>) })
			t.GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
	}

	// Runs frames until the condition holds (fails after the timeout).
	public void WaitFor(Func<bool> condition, float seconds = 20)
	{
		var clock = Stopwatch.StartNew();
		// The condition is checked before each 0.05 s step, so a condition that already holds runs
		// no frame. The timeout is wall-clock time.
		while (!condition())
		{
			Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out; screen:\n" + Boot.Show("UI Root"));
			EngineHost.RunFor(0.05f);
		}
	}

	// A path as the user types it (a step "name#n" is the n-th of that name).
	public bool Shows(string path) { return Boot.Find(path) != null; }

	public string Do(string command) { return Boot.Execute(command); }

	// The label's text; null when it is not on the screen.
	public string Label(string path) { return Boot.Find(path)?.GetComponent<UILabel>().text; }

	// A new user's way in: terms, guest login, the download question.
	public void LogInAsGuest()
	{
		WaitFor(() => Shows("UI Root/InstantPanel/ConfirmContractPopup"));
		Do("send UI Root/InstantPanel/ConfirmContractPopup OnClickOk");
		WaitFor(() => Shows("UI Root/objGuestButton"));
		Do("send UI Root OnClickGuestLogin");
		WaitFor(() => Shows("UI Root/InstantPanel/ConfirmPopupSystem"));
		Do("send UI Root/InstantPanel/ConfirmPopupSystem OnClickOk");
	}

	public void Dispose()
	{
		EngineHost.Reset();
		// Failures are ignored so the folder is still deleted. Kill(true) ends the whole process
		// tree.
		try { server.Kill(true); } catch (Exception) { }
		try { Directory.Delete(dir, true); } catch (Exception) { }
	}

	// The servers' stand-in as built beside the tests (an artifacts folder) or in its own folder.
	static string ServerDll()
	{
		string beside = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../GameServer/debug/GameServer.dll"));
		return File.Exists(beside) ? beside : Path.Combine(root, "stubs/GameServer/bin/Debug/net10.0/GameServer.dll");
	}

	static int FreePort()
	{
		// Port 0 lets the system choose a free port. It is released before the server binds it.
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	static string FindRoot([System.Runtime.CompilerServices.CallerFilePath] string source = "")
	{
		// Walks up from the source file's folder and throws if no parent holds Game.csproj.
		for (string d = Path.GetDirectoryName(source); d != null; d = Path.GetDirectoryName(d))
			if (File.Exists(Path.Combine(d, "Game.csproj"))) return d;
		throw new DirectoryNotFoundException("Game.csproj");
	}
}
