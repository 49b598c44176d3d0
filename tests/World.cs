using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using NAudio.Midi;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the engine's part for the tests: resets the engine and the game's statics, builds the
/// objects a scene would hold, and serves song content on this machine.
/// </summary>
static class World
{
	static Dictionary<Type, Component> made = new Dictionary<Type, Component>();
	public static System.Collections.Specialized.NameValueCollection posted;

	public static void Reset()
	{
		EngineLoop.Reset();
		EngineLoop.throwErrors = true;
		PhotonNetwork.ResetServer();
		made.Clear();
		Application.persistentDataPath = Directory.CreateTempSubdirectory("game").FullName;
		Application.platform = RuntimePlatform.LinuxPlayer;
		UserManager.user = null;
		UserManager.isInitialized = false;
		SongsManager.songs.Clear();
		Menu_MusicSelection.currentSong = 1;
		Menu_MusicSelection.bundleRequest = null;
		MenuManager.avoidShowAds = false;
		MenuManager.forceShowSetNamePanel = false;
		GameManager.gameMode = GameManager.GameModes.Single;
		GameManager.gameDifficulty = GameManager.GameDifficulies.Easy;
		GameManager.storyModeEnabled = GameManager.isFakedOnlineMode = GameManager.imGameWinner = false;
		GameManager.currencyEarned = 0;
		TutorialManager.tutorialIsActive = false;
		StorymodeManager.forceToLoadStoryMode = false;
		EnergyTimeGenerator.userHave24hLifes = false;
		PhotonServerController.multiplayerAction = PhotonServerController.MultiplayerActions.None;
		AudioSource.lastOneShot = null;
		IAPManager.productsReceived = false;
		Prime31.IAP.catalogue.Clear();
		Prime31.IAP.nextPurchaseSucceeds = false;
		FenbeTec.LocalPlatformLogin.failLogIn = false;
		FenbeTec.SavedGamesStore.failWrite = false;
	}

	/// <summary>A user loaded as the Login scene loads it, past the tutorial unless a test says.</summary>
	public static UserManager.User User(Action<UserManager.User> set = null)
	{
		UserManager.LoadUser();
		UserManager.user.tutorialWasPlayed = 1;
		set?.Invoke(UserManager.user);
		return UserManager.user;
	}

	/// <summary>The Lobby scene's root with its controllers, on a fresh engine; Start runs.</summary>
	public static MenuManager Lobby(Action<UserManager.User> set = null)
	{
		Reset();
		User(set);
		MenuManager lobby = Make<MenuManager>();
		lobby.menuUiController.textPowerUps = new[] { New(typeof(Text)), New(typeof(Text)), New(typeof(Text)) }.Cast<Text>().ToArray();
		lobby.photonServerController.gameObject.AddComponent<PhotonView>();
		EngineLoop.Step();
		return lobby;
	}

	/// <summary>A component on a new object with every unset reference filled, as a scene holds it.</summary>
	public static T Make<T>() where T : Component
	{
		return (T)Add(typeof(T));
	}

	// As a scene load does, the fields are set before Awake and OnEnable run.
	static Component Add(Type t)
	{
		GameObject g = new GameObject(t.Name);
		g.SetActive(false);
		Component c = g.AddComponent(t);
		made[t] = c;
		Fill(c);
		g.SetActive(true);
		return c;
	}

	static object Fill(object target)
	{
		foreach (FieldInfo f in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
		{
			bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField));
			if (serialized && !f.DeclaringType.Namespace?.StartsWith("UnityEngine") != false && IsEmpty(f.GetValue(target)))
			{
				object value = New(f.FieldType);
				if (value != null)
				{
					f.SetValue(target, value);
				}
			}
		}
		return target;
	}

	static bool IsEmpty(object value)
	{
		return value == null || value is UnityEngine.Object o && o == null || value is Array a && a.Length == 0;
	}

	static object New(Type t)
	{
		if (t.IsArray && New(t.GetElementType()) != null)
		{
			Array array = Array.CreateInstance(t.GetElementType(), 10);
			for (int i = 0; i < array.Length; i++)
			{
				array.SetValue(New(t.GetElementType()), i);
			}
			return array;
		}
		if (t == typeof(GameObject))
		{
			return new GameObject();
		}
		if (t == typeof(Transform))
		{
			return new GameObject().transform;
		}
		if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)
		{
			if (t.Namespace != null && t.Namespace.StartsWith("UnityEngine"))
			{
				return new GameObject(t.Name).AddComponent(t);
			}
			Component c;
			return made.TryGetValue(t, out c) && c != null ? c : Add(t);
		}
		if (typeof(UnityEngine.Object).IsAssignableFrom(t) || t.IsClass && t.IsDefined(typeof(SerializableAttribute)) && t.GetConstructor(Type.EmptyTypes) != null && t != typeof(string))
		{
			return Activator.CreateInstance(t);
		}
		return null;
	}

	/// <summary>Serves a folder over HTTP on this machine (a POST's form is kept in posted); returns its base URL.</summary>
	public static string Serve(string folder)
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		HttpListener http = new HttpListener();
		http.Prefixes.Add("http://localhost:" + port + "/");
		http.Start();
		new Thread(() =>
		{
			while (http.IsListening)
			{
				HttpListenerContext context = http.GetContext();
				if (context.Request.HttpMethod == "POST") posted = System.Web.HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd());
				string path = Path.Combine(folder, context.Request.Url.AbsolutePath.TrimStart('/'));
				if (File.Exists(path))
				{
					byte[] body = File.ReadAllBytes(path);
					context.Response.OutputStream.Write(body, 0, body.Length);
				}
				else
				{
					context.Response.StatusCode = 404;
				}
				context.Response.Close();
			}
		}) { IsBackground = true }.Start();
		return "http://localhost:" + port + "/";
	}

	/// <summary>
	/// A content folder as the server holds it: songs.json, and per song its bundle and three charts,
	/// each chart holding the given notes (note number, start tick, length in ticks; 480 a beat).
	/// </summary>
	public static string Content(int songs, params (int note, int tick, int length)[] notes)
	{
		string folder = Directory.CreateTempSubdirectory("content").FullName;
		File.WriteAllText(Path.Combine(folder, "songs.json"), "{\"songs\":[" + string.Join(",", Enumerable.Range(1, songs).Select(i => "{\"name\":\"Song " + i + "\",\"bpm\":" + (60 * i) + "}")) + "]}");
		for (int id = 1; id <= songs; id++)
		{
			string song = Directory.CreateDirectory(Path.Combine(folder, "song_" + id)).FullName;
			using (ZipArchive zip = ZipFile.Open(Path.Combine(song, "songs"), ZipArchiveMode.Create))
			{
				foreach (string difficulty in new[] { "easy", "normal", "hard" })
				{
					zip.CreateEntry(id + "_" + difficulty + ".wav");
				}
			}
			foreach (string difficulty in new[] { "Easy", "Normal", "Hard" })
			{
				MidiEventCollection events = new MidiEventCollection(0, 480);
				events.AddTrack();
				events.AddEvent(new TempoEvent(500000, 0), 0);
				foreach (var n in notes)
				{
					NoteOnEvent on = new NoteOnEvent(n.tick, 1, n.note, 100, n.length);
					events.AddEvent(on, 0);
					events.AddEvent(on.OffEvent, 0);
				}
				events.AddEvent(new MetaEvent(MetaEventType.EndTrack, 0, 100000), 0);
				events.PrepareForExport();
				MidiFile.Export(Path.Combine(song, difficulty + ".mid"), events);
			}
		}
		return folder;
	}
}
