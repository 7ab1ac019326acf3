/*
 * Runs the game in-process for the tests. Start resets the shared static engine state, writes
 * saved values and loads a scene. Do feeds command lines, RunUntil steps time, and the other
 * members look up objects, components and labels in the loaded scene.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the game as the start joins it: its scene builders and its typed lines, on a fresh save.</summary>
public static class Game {
	/// <summary>
	/// Everything reset here is static, which is why the assembly attribute above turns off
	/// parallel tests. Saved values are written before the scene loads, and one step is run before
	/// returning.
	/// </summary>
	public static void Start(string scene = "menu", bool android = false, int seed = 1, params (string key, int value)[] saved) {
		UnityEngine.Random.generator = new System.Random(seed);
		// A new directory on every start, so files written by one test never reach another.
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "dragracing-tests", Guid.NewGuid().ToString("N"));
		Application.platform = android ? RuntimePlatform.Android : RuntimePlatform.WindowsPlayer;
		EngineLoop.Steps = 0;
		EngineLoop.QuitRequested = false;
		EngineLoop.Events.Clear();
		Input.held.Clear();
		Input.acceleration = new Vector3();
		foreach (var (key, value) in saved)
			PlayerPrefs.SetInt(key, value);
		Scenes.Register();
		EngineLoop.Load(scene);
		EngineLoop.Advance();
	}

	public static void Do(params string[] lines) {
		// Program.Command returns null for an accepted line; anything else fails the test at that
		// line.
		foreach (string line in lines)
			Assert.Null(Program.Command(line));
	}

	/// <summary>
	/// done is checked before each step and once after the last, so it can succeed without
	/// stepping. If Step were 0.02, 3 seconds would allow at most 150 steps.
	/// </summary>
	public static bool RunUntil(Func<bool> done, float seconds) {
		for (int i = 0; i < seconds / EngineLoop.Step; i++) {
			if (done())
				return true;
			EngineLoop.Advance();
		}
		return done();
	}

	public static Car Player {
		get { return GameObject.FindGameObjectWithTag("Player").GetComponent<Car>(); }
	}

	public static T Find<T>() where T : class {
		// First throws if no active object has a T.
		return EngineLoop.Objects.Where(go => go.activeInHierarchy).Select(go => go.GetComponent<T>()).First(c => c != null);
	}

	public static string Text(string name) {
		return EngineLoop.Objects.First(go => go.name == name && go.GetComponent<Text>() != null).GetComponent<Text>().text;
	}

	public static bool Shown(string name) {
		return EngineLoop.Objects.First(go => go.name == name).activeInHierarchy;
	}
}
