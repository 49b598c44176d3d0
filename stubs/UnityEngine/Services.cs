// Plain stand-in for the Unity engine: application, input, storage, assets, web, JSON, scenes, audio and camera.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	/// <summary>
	/// These services imitate Unity's with no device behind them. Input reports only the keys a
	/// test puts in Input.keysDown, the screen is fixed at 1080 by 1920, loads finish at once, and
	/// media assets are blank named objects.
	/// </summary>
	public static class Application
	{
		static string dataPath;
		// Defaults to "persistent" under the current directory; made when asked for.
		public static string persistentDataPath
		{
			get { var p = dataPath ?? Path.Combine(Directory.GetCurrentDirectory(), "persistent"); Directory.CreateDirectory(p); return p; }
			set { dataPath = value; }
		}
		public static RuntimePlatform platform { get; set; } = OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
		public static string bundleIdentifier { get; set; } = "com.mitato.shmusic";
		public static string lastOpenedURL;
		/// <summary>
		/// Only records the address; unlike Unity, nothing is opened.
		/// </summary>
		public static void OpenURL(string url) { lastOpenedURL = url; }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
	}

	public static class Time
	{
		public static float time, deltaTime, unscaledDeltaTime, timeScale = 1f;
	}

	public static class Screen
	{
		public static int width = 1080, height = 1920;
	}

	public static class Input
	{
		// Keys a test holds "down" for the next frame; cleared after each EngineLoop.Step.
		public static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		public static bool GetMouseButton(int button) { return false; }
		public static Vector3 mousePosition { get { return Vector3.zero; } }
		public static float GetAxis(string axisName) { return 0f; }
		public static int touchCount { get { return 0; } }
		public static Touch GetTouch(int index) { return default(Touch); }
	}

	public struct Touch
	{
		public Vector2 deltaPosition;
	}

	// Kept in memory and written as JSON to PlayerPrefs.json under persistentDataPath on every change.
	public static class PlayerPrefs
	{
		class Data
		{
			public Dictionary<string, int> i = new Dictionary<string, int>();
			public Dictionary<string, float> f = new Dictionary<string, float>();
			public Dictionary<string, string> s = new Dictionary<string, string>();
		}
		static Data data;
		static string loadedFrom;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
		static Data D
		{
			get
			{
				var p = FilePath;
				// Changing Application.persistentDataPath makes the next access drop the data in
				// memory and load that folder's file.
				if (p != loadedFrom)
				{
					loadedFrom = p;
					data = File.Exists(p) ? JsonConvert.DeserializeObject<Data>(File.ReadAllText(p)) : new Data();
				}
				return data;
			}
		}
		static void Set<T>(Dictionary<string, T> m, string key, T value) { Remove(key); m[key] = value; Save(); }
		static void Remove(string key) { D.i.Remove(key); D.f.Remove(key); D.s.Remove(key); }

		public static void SetInt(string key, int value) { Set(D.i, key, value); }
		public static void SetFloat(string key, float value) { Set(D.f, key, value); }
		public static void SetString(string key, string value) { Set(D.s, key, value); }
		public static int GetInt(string key, int defaultValue = 0) { return D.i.TryGetValue(key, out var v) ? v : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { return D.f.TryGetValue(key, out var v) ? v : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return D.s.TryGetValue(key, out var v) ? v : defaultValue; }
		public static bool HasKey(string key) { return D.i.ContainsKey(key) || D.f.ContainsKey(key) || D.s.ContainsKey(key); }
		public static void DeleteKey(string key) { Remove(key); Save(); }
		public static void DeleteAll() { D.i.Clear(); D.f.Clear(); D.s.Clear(); Save(); }
		public static void Save() { File.WriteAllText(FilePath, JsonConvert.SerializeObject(D)); }
	}

	public static class Resources
	{
		// A blank T named after the file found under the build's Resources folder (any extension).
		public static T Load<T>(string path) where T : Object
		{
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? ""), n = Path.GetFileName(path);
			string f = Directory.Exists(dir) ? Directory.GetFiles(dir).FirstOrDefault(x => string.Equals(Path.GetFileNameWithoutExtension(x), n, StringComparison.OrdinalIgnoreCase)) : null;
			if (f == null) return null;
			var o = (T)Activator.CreateInstance(typeof(T), true);
			o.name = n;
			if (o is TextAsset t)
			{
				t.bytes = File.ReadAllBytes(f);
				t.text = new StreamReader(new MemoryStream(t.bytes)).ReadToEnd();
			}
			return o;
		}
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}

	public class AsyncOperation : YieldInstruction
	{
		/// <summary>
		/// Always true, so a yielded operation waits only the single frame that any yield waits.
		/// </summary>
		public bool isDone { get { return true; } }
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		public AssetBundle assetBundle { get; internal set; }
	}

	// The stand-in bundle is a zip whose entry names, without extension, are the asset names.
	public class AssetBundle : Object
	{
		HashSet<string> names;
		List<Object> loaded = new List<Object>();

		public static AssetBundleCreateRequest LoadFromFileAsync(string path)
		{
			var r = new AssetBundleCreateRequest();
			try
			{
				using (var z = ZipFile.OpenRead(path))
					r.assetBundle = new AssetBundle { name = Path.GetFileName(path), names = new HashSet<string>(z.Entries.Select(e => Path.GetFileNameWithoutExtension(e.FullName)), StringComparer.OrdinalIgnoreCase) };
			}
			catch (Exception) { }
			return r;
		}

		public Object LoadAsset(string name)
		{
			if (names == null || !names.Contains(name)) return null;
			// Any listed name gives a new blank AudioClip on each call, whatever the entry holds.
			var c = new AudioClip { name = name };
			loaded.Add(c);
			return c;
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects) foreach (var o in loaded) o.destroyed = true;
			names = null;
			destroyed = true;
		}
	}

	// A real HTTP GET (or form POST), done in the background; a plain file path is read from disk.
	public class WWW : IDisposable
	{
		static readonly HttpClient http = new HttpClient();
		internal static int pending;
		volatile bool done;

		public string error { get; private set; }
		public byte[] bytes { get; private set; } = new byte[0];
		public bool isDone { get { return done; } }
		public string text { get { return new StreamReader(new MemoryStream(bytes)).ReadToEnd(); } }

		public WWW(string url) : this(url, null) { }
		public WWW(string url, WWWForm form)
		{
			if (!url.Contains("://") || url.StartsWith("file://"))
			{
				try { bytes = File.ReadAllBytes(url.StartsWith("file://") ? new Uri(url).LocalPath : url); }
				catch (Exception e) { error = e.Message; }
				done = true;
				return;
			}
			Interlocked.Increment(ref pending);
			Task.Run(async () =>
			{
				try
				{
					var r = form == null ? await http.GetAsync(url) : await http.PostAsync(url, new FormUrlEncodedContent(form.fields));
					bytes = await r.Content.ReadAsByteArrayAsync();
					if (!r.IsSuccessStatusCode) error = (int)r.StatusCode + " " + r.ReasonPhrase;
				}
				catch (Exception e) { error = e.Message; }
				done = true;
				Interlocked.Decrement(ref pending);
			});
		}

		/// <summary>
		/// Does nothing; a request in flight runs on.
		/// </summary>
		public void Dispose() { }
	}

	public class WWWForm
	{
		internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
	}

	// Newtonsoft.Json over public fields and [SerializeField] private ones (no properties), like Unity.
	public static class JsonUtility
	{
		static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new Fields(), ObjectCreationHandling = ObjectCreationHandling.Replace };

		public static T FromJson<T>(string json) { return JsonConvert.DeserializeObject<T>(json, settings); }
		public static object FromJson(string json, Type type) { return JsonConvert.DeserializeObject(json, type, settings); }
		public static string ToJson(object obj) { return JsonConvert.SerializeObject(obj, settings); }

		class Fields : DefaultContractResolver
		{
			protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization ms)
			{
				var l = new List<JsonProperty>();
				if (type.BaseType != null && type.BaseType != typeof(object)) l.AddRange(CreateProperties(type.BaseType, ms));
				foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType))
					{
						var p = CreateProperty(f, ms);
						p.Readable = p.Writable = true;
						l.Add(p);
					}
				return l;
			}
		}
	}

	public class TouchScreenKeyboard
	{
		// The last keyboard opened; a test types into its text.
		public static TouchScreenKeyboard current;
		public string text;
		public bool active;
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default)
		{
			return current = new TouchScreenKeyboard { text = text, active = true };
		}
	}

	public enum TouchScreenKeyboardType { Default, NumberPad }

	public class Camera : Behaviour
	{
		static Camera mainCamera;
		public static Camera main
		{
			get
			{
				// Creates and keeps a camera on first use, whereas Unity returns the enabled
				// camera tagged MainCamera, or null when there is none.
				if (mainCamera == null)
				{
					var g = new GameObject("Main Camera");
					DontDestroyOnLoad(g);
					mainCamera = g.AddComponent<Camera>();
				}
				return mainCamera;
			}
		}
		/// <summary>
		/// Returns the point unchanged; there is no projection.
		/// </summary>
		public Vector3 WorldToScreenPoint(Vector3 position) { return position; }
	}

	public class Animator : Behaviour
	{
		// Stand-in field: the state last played.
		public string currentState;
		public float speed = 1f;
		/// <summary>
		/// Only records the name; speed and SetTime affect nothing.
		/// </summary>
		public void Play(string stateName) { currentState = stateName; }
		public void SetTime(double time) { }
	}

	public class AudioClip : Object { }
	public class Sprite : Object { }

	public class TextAsset : Object
	{
		public string text;
		public byte[] bytes;
	}

	// No sound device: time advances while playing (EngineLoop.Step).
	public class AudioSource : Behaviour
	{
		// Stand-in field: the last clip any source played with PlayOneShot.
		public static AudioClip lastOneShot;
		public AudioClip clip;
		public float time;
		bool paused;
		/// <summary>
		/// Stays true until Pause or Stop.
		/// </summary>
		public bool isPlaying { get; private set; }
		public void Play() { if (!paused) time = 0f; paused = false; isPlaying = true; }
		public void Pause() { paused = isPlaying; isPlaying = false; }
		public void Stop() { isPlaying = paused = false; time = 0f; }
		public void PlayOneShot(AudioClip clip) { lastOneShot = clip; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	public enum KeyCode
	{
		None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name;
	}

	// Loads happen at the end of the frame (EngineLoop.Step); the host builds the scene's objects in onSceneLoaded.
	public static class SceneManager
	{
		public static Action<string> onSceneLoaded;
		internal static string active = "", pending;
		/// <summary>
		/// Any name is accepted. Unity, unlike this stub, checks the name against the build's
		/// scenes.
		/// </summary>
		public static void LoadScene(string sceneName) { pending = sceneName; }
		public static Scene GetActiveScene() { return new Scene { name = active }; }
	}
}

namespace UnityEngine.Experimental.Director
{
	// Placeholder: the code only imports this namespace.
	public class Playable { }
}
