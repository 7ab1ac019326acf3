// The start: loads the menu scene on the Unity stand-in, runs the engine loop, and turns typed
// lines into the taps and keys a player would give, printing the screen as text after each.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Program {
	public static int Main(string[] args) {
		for (int i = 0; i < args.Length; i++) {
			if (args[i] == "--android")
				Application.platform = RuntimePlatform.Android;
			else if (args[i] == "--data" && i + 1 < args.Length)
				Application.persistentDataPath = args[++i];
		}
		Scenes.Register();
		EngineLoop.Load("menu");
		EngineLoop.Advance();
		Console.WriteLine(Screen());
		string line;
		while (!EngineLoop.QuitRequested && (line = Console.ReadLine()) != null) {
			string error = Command(line);
			if (error != null)
				Console.WriteLine("error: " + error);
			Console.WriteLine(Screen());
		}
		return 0;
	}

	/// <summary>Runs one typed line; returns an error line, or null.</summary>
	public static string Command(string line) {
		string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return null;
		string arg = words.Length > 1 ? words[1].Trim() : null;
		try {
			switch (words[0]) {
			case "quit":
				EngineLoop.QuitRequested = true;
				return null;
			case "wait":
				EngineLoop.Run(Number(arg));
				return null;
			case "press":
				Input.Press(Key(arg));
				break;
			case "release":
				Input.Release(Key(arg));
				break;
			case "tilt":
				Input.acceleration = new Vector3(Number(arg), 0f, 0f);
				break;
			case "mouse":
				Input.mouseX = Number(arg);
				break;
			default:
				string error = Tap(words[0], arg);
				if (error != null)
					return error;
				break;
			}
		} catch (FormatException) {
			return "bad argument '" + arg + "' for " + words[0];
		} catch (ArgumentNullException) {
			return words[0] + " needs an argument";
		}
		EngineLoop.Advance();
		return null;
	}

	static float Number(string arg) {
		return float.Parse(arg, CultureInfo.InvariantCulture);
	}

	static KeyCode Key(string arg) {
		if (!Enum.TryParse(arg, out KeyCode key) || !Enum.IsDefined(key))
			throw new FormatException();
		return key;
	}

	/// <summary>Taps the button wired to a handler: a public void method on the scene's UI targets.</summary>
	static string Tap(string name, string arg) {
		foreach (GameObject go in EngineLoop.Objects.Where(go => go.activeInHierarchy))
			foreach (MonoBehaviour target in new MonoBehaviour[] { go.GetComponent<Menu>(), go.GetComponent<TouchControl>(), go.GetComponent<Share_Screenshot>() }) {
				MethodInfo handler = target?.GetType().GetMethod(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				if (handler == null || handler.ReturnType != typeof(void))
					continue;
				ParameterInfo[] parameters = handler.GetParameters();
				if (parameters.Length == 0) {
					handler.Invoke(target, null);
				} else {
					ArgumentNullException.ThrowIfNull(arg);
					handler.Invoke(target, new[] { Convert.ChangeType(arg, parameters[0].ParameterType, CultureInfo.InvariantCulture) });
				}
				return null;
			}
		return "no button " + name + " in " + EngineLoop.Scene;
	}

	/// <summary>The scene's name, the active panels and every active Text as name=text.</summary>
	public static string Screen() {
		var screen = new StringBuilder("[" + EngineLoop.Scene + "] panels:");
		foreach (GameObject go in EngineLoop.Objects.Where(go => go.activeInHierarchy && go.GetComponent<Text>() == null && go.transform.parent?.GetComponent<Canvas>() != null))
			screen.Append(" " + go.name);
		screen.Append("\n ");
		foreach (GameObject go in EngineLoop.Objects.Where(go => go.activeInHierarchy && go.GetComponent<Text>() != null))
			screen.Append(" " + go.name + "=" + go.GetComponent<Text>().text.Replace("\n", " "));
		return screen.ToString();
	}
}
