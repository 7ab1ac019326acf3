// Stand-in for the Unity engine (it can't run here): the engine loop, scenes, time, input,
// PlayerPrefs and Application. EngineLoop is the stand-in's own entry for the start and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine {
	/// <summary>
	/// Loads scenes from the builders that the start registers and runs them in fixed steps of
	/// 0.02 s: physics, each active behaviour's FixedUpdate, Update, coroutines, then screenshots.
	/// </summary>
	public static class EngineLoop {
		public const float Step = 0.02f;
		public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
		public static readonly List<string> Events = new List<string>();
		public static List<GameObject> Objects = new List<GameObject>();
		public static string Scene;
		public static int Steps;
		public static bool QuitRequested;
		internal static string pendingScene;
		internal static bool loading;
		internal static readonly List<string> captures = new List<string>();
		static readonly List<Routine> routines = new List<Routine>();

		class Routine {
			public MonoBehaviour owner;
			public IEnumerator body;
			public int step;
			public float until;
		}

		/// <summary>Prints what a stand-in does on the way, and keeps it.</summary>
		public static void Log(string line) {
			Events.Add(line);
			Console.WriteLine(line);
		}

		/// <summary>Unloads the current scene and builds the named one; all its Awakes run before any Start.</summary>
		public static void Load(string name) {
			foreach (GameObject go in Objects)
				go.destroyed = true;
			routines.RemoveAll(r => r.owner.gameObject.destroyed);
			Objects = new List<GameObject>();
			Scene = name;
			loading = true;
			Scenes[name]();
			loading = false;
			foreach (MonoBehaviour b in Behaviours())
				if (!b.awoken)
					b.Wake();
			Log("scene loaded: " + name);
		}

		static List<MonoBehaviour> Behaviours() {
			return Objects.Where(go => go.activeInHierarchy && !go.destroyed).SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList();
		}

		public static void Run(float seconds) {
			for (int i = (int)Math.Round(seconds / Step); i > 0 && !QuitRequested; i--)
				Advance();
		}

		/// <summary>One fixed step; a scene asked for on the way is loaded at its end.</summary>
		public static void Advance() {
			Steps++;
			foreach (MonoBehaviour b in Behaviours())
				if (!b.awoken)
					b.Wake();
			foreach (MonoBehaviour b in Behaviours())
				if (!b.started) {
					b.started = true;
					b.Send("Start");
				}
			foreach (GameObject go in Objects.ToList())
				if (go.activeInHierarchy && go.GetComponent<Rigidbody>() is Rigidbody body)
					body.Simulate();
			foreach (string message in new[] { "FixedUpdate", "Update" })
				foreach (MonoBehaviour b in Behaviours())
					if (b.gameObject.activeInHierarchy)
						b.Send(message);
			Input.down.Clear();
			Input.mouseX = 0f;
			foreach (Routine r in routines.ToList())
				if (r.owner.gameObject.destroyed)
					routines.Remove(r);
				else if (Steps >= r.step && Time.time >= r.until - 0.0001f)
					Resume(r);
			foreach (string path in captures)
				if (Directory.Exists(Path.GetDirectoryName(Path.GetFullPath(path)))) {
					File.WriteAllBytes(path, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGNgYGAAAAAEAAH2FzhVAAAAAElFTkSuQmCC"));
					Log("screenshot saved: " + path);
				} else {
					Log("screenshot not saved, no folder for: " + path);
				}
			captures.Clear();
			if (pendingScene != null) {
				string name = pendingScene;
				pendingScene = null;
				Load(name);
			}
		}

		internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body) {
			var r = new Routine { owner = owner, body = body };
			routines.Add(r);
			Resume(r);
		}

		static void Resume(Routine r) {
			if (!r.body.MoveNext()) {
				routines.Remove(r);
				return;
			}
			r.step = r.body.Current is WaitForEndOfFrame ? Steps : Steps + 1;
			r.until = r.body.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0f;
		}
	}

	public class WaitForSeconds {
		public float seconds;

		public WaitForSeconds(float seconds) {
			this.seconds = seconds;
		}
	}

	public class WaitForEndOfFrame {
	}

	public static class Time {
		/// <summary>Seconds since the program started, across scene loads.</summary>
		public static float time {
			get { return EngineLoop.Steps * EngineLoop.Step; }
		}

		public static float deltaTime {
			get { return EngineLoop.Step; }
		}
	}

	public enum RuntimePlatform { WindowsEditor, WindowsPlayer, IPhonePlayer, Android }

	public static class Application {
		public static RuntimePlatform platform = RuntimePlatform.WindowsPlayer;
		public static string persistentDataPath = "playerdata";

		public static bool isEditor {
			get { return false; }
		}

		public static void OpenURL(string url) {
			EngineLoop.Log("open URL: " + url);
		}

		public static void Quit() {
			EngineLoop.QuitRequested = true;
			EngineLoop.Log("quit");
		}

		public static void LoadLevel(string name) {
			EngineLoop.pendingScene = name;
		}

		public static void LoadLevelAsync(string name) {
			EngineLoop.pendingScene = name;
		}

		/// <summary>
		/// The renderer is not rebuilt: a blank 1x1 PNG stands in for the picture. As in Unity, it is
		/// written at the end of the frame into a folder that must be there; on mobile the name is
		/// appended to persistentDataPath.
		/// </summary>
		public static void CaptureScreenshot(string filename) {
			if (platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer)
				filename = persistentDataPath + "/" + filename;
			EngineLoop.captures.Add(filename);
		}
	}

	/// <summary>Kept in a file in Application.persistentDataPath, read again when that path changes.</summary>
	public static class PlayerPrefs {
		static readonly Dictionary<string, string> values = new Dictionary<string, string>();
		static string loadedFrom;

		static string File {
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
		}

		static Dictionary<string, string> Values() {
			if (loadedFrom != Application.persistentDataPath) {
				loadedFrom = Application.persistentDataPath;
				values.Clear();
				if (System.IO.File.Exists(File))
					foreach (string line in System.IO.File.ReadAllLines(File))
						values[line.Substring(0, line.IndexOf('\t'))] = line.Substring(line.IndexOf('\t') + 1);
			}
			return values;
		}

		static void Set(string key, string value) {
			Values()[key] = value;
			Directory.CreateDirectory(Application.persistentDataPath);
			System.IO.File.WriteAllLines(File, values.Select(pair => pair.Key + "\t" + pair.Value));
		}

		static string Get(string key, string kind) {
			return Values().TryGetValue(key, out string value) && value.StartsWith(kind) ? value.Substring(kind.Length) : "0";
		}

		public static int GetInt(string key) {
			return int.Parse(Get(key, "i "), CultureInfo.InvariantCulture);
		}

		public static void SetInt(string key, int value) {
			Set(key, "i " + value.ToString(CultureInfo.InvariantCulture));
		}

		public static float GetFloat(string key) {
			return float.Parse(Get(key, "f "), CultureInfo.InvariantCulture);
		}

		public static void SetFloat(string key, float value) {
			Set(key, "f " + value.ToString("R", CultureInfo.InvariantCulture));
		}
	}

	public enum KeyCode { Space, G, L, UpArrow, DownArrow, RightArrow, LeftArrow, LeftShift, LeftControl, Mouse0, Mouse1 }

	/// <summary>The start sets what is held; GetKeyDown is true on the first Update after the key went down.</summary>
	public static class Input {
		public static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		public static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		public static float mouseX;
		public static Vector3 acceleration;

		public static void Press(KeyCode key) {
			if (held.Add(key))
				down.Add(key);
		}

		public static void Release(KeyCode key) {
			held.Remove(key);
		}

		public static bool GetKey(KeyCode key) {
			return held.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key) {
			return down.Contains(key);
		}

		public static bool GetMouseButton(int button) {
			return held.Contains(KeyCode.Mouse0 + button);
		}

		public static float GetAxis(string axis) {
			if (axis == "Mouse X")
				return mouseX;
			KeyCode plus = axis == "Vertical" ? KeyCode.UpArrow : KeyCode.RightArrow;
			KeyCode minus = axis == "Vertical" ? KeyCode.DownArrow : KeyCode.LeftArrow;
			return (held.Contains(plus) ? 1f : 0f) - (held.Contains(minus) ? 1f : 0f);
		}
	}
}
