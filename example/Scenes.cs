// The start plays the host's part: the scenes and the car prefab were made in the Unity editor and
// are not in the project, so they are built here in code on the stand-in in stubs/.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each builder runs inside EngineLoop.Load while loading is set, so the behaviours added here get
/// their Awake only after the whole scene exists, and a field filled in after AddComponent is
/// already set when that Awake runs.
/// </summary>
public static class Scenes {
	const string StoreLink = "https://play.google.com/store";

	/// <summary>
	/// Must run before the first EngineLoop.Load, which calls Scenes[name]; a name never registered
	/// makes the dictionary throw KeyNotFoundException.
	/// </summary>
	public static void Register() {
		EngineLoop.Scenes["menu"] = Menu;
		EngineLoop.Scenes["race"] = Race;
		EngineLoop.Scenes["test_track"] = TestTrack;
	}

	/// <summary>
	/// The new object joins EngineLoop.Objects through the GameObject constructor; x, y and z are
	/// local to the parent.
	/// </summary>
	static GameObject Child(GameObject parent, string name, float x = 0f, float y = 0f, float z = 0f) {
		var go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	/// <summary>
	/// Program.Screen lists as panels the active objects without Text whose parent has a Canvas, so
	/// these show up there while active.
	/// </summary>
	static GameObject Panel(GameObject canvas, string name, bool active = true) {
		GameObject panel = Child(canvas, name);
		panel.SetActive(active);
		return panel;
	}

	/// <summary>
	/// A Text sits on its own child object, so Screen prints it as name=text and never as a panel.
	/// </summary>
	static Text Label(GameObject parent, string name, string text = "") {
		Text label = Child(parent, name).AddComponent<Text>();
		label.text = text;
		return label;
	}

	/// <summary>The car prefab, under an inactive holder so that only its clones run.</summary>
	public static GameObject CarPrefab() {
		// An inactive holder makes every descendant inactive in the hierarchy, so
		// FindGameObjectWithTag, physics and the behaviours all skip the prefab. Instantiate
		// copies the car's own activeSelf, which is true, and gives the clone no parent, so the
		// clone runs.
		var holder = new GameObject("Prefabs");
		holder.SetActive(false);
		GameObject car = Child(holder, "Car");
		car.tag = "Player";
		car.AddComponent<Rigidbody>().mass = 1200f;
		Car c = car.AddComponent<Car>();
		// Linear between keys and held at the ends: Evaluate(0.3) is 0.5 + (0.9 - 0.5) × 0.5 =
		// 0.7, and anything past 1.2 gives 0.85.
		c.HP = new AnimationCurve(new Keyframe(0f, 0.5f), new Keyframe(0.6f, 0.9f), new Keyframe(1f, 1f), new Keyframe(1.2f, 0.85f));
		c.SHP = 150;
		c.MaxRPM = 7000;
		c.gears = new float[] { 3f, 2.2f, 1.7f, 1.35f, 1.1f, 0.9f };
		c.DriveTrain = 1f;
		c.SteerLock = 40;
		c.Turbo = true;
		var rims = new List<MeshRenderer>();
		foreach (string corner in new[] { "FL", "FR", "RL", "RR" }) {
			// The second letter picks the side and the first the axle: "RL" lands at x -0.8, z
			// -1.3. Rigidbody.Simulate adds motorTorque / 0.34 for each of these active colliders.
			GameObject wheel = Child(car, corner, corner[1] == 'L' ? -0.8f : 0.8f, 0.34f, corner[0] == 'F' ? 1.3f : -1.3f);
			Child(wheel, "Collider").AddComponent<WheelCollider>().radius = 0.34f;
			// The paint renderer is on the outer "Rims"; its child, also named "Rims", holds Rim0
			// to Rim6. Transform.Find with "Wheel/WHEEL/Rims" returns the outer one.
			GameObject paint = Child(Child(Child(wheel, "Wheel"), "WHEEL"), "Rims");
			rims.Add(paint.AddComponent<MeshRenderer>());
			GameObject styles = Child(paint, "Rims");
			for (int i = 0; i < 7; i++)
				Child(styles, "Rim" + i);
		}
		// ChaseView starts as the only active view; CamManager.ChangeView makes one child of the
		// car's Cam active at a time.
		GameObject cam = Child(car, "CAM", 0f, 2f, -6f);
		Child(cam, "ChaseView");
		Child(cam, "HoodView").SetActive(false);
		c.RevEngineSound = Child(car, "RevEngineSound").AddComponent<AudioSource>();
		c.TurboSound = Child(car, "TurboSound").AddComponent<AudioSource>();
		c.FullBoostSound = Child(car, "FullBoostSound").AddComponent<AudioSource>();
		c.BOVSound = Child(car, "BOVSound").AddComponent<AudioSource>();
		c.FullBoostBOVSound = Child(car, "FullBoostBOVSound").AddComponent<AudioSource>();
		c.BackfireSound = Child(car, "BackfireSound").AddComponent<AudioSource>();
		c.Backfire = Child(car, "Backfire", 0f, 0.3f, -2.2f).AddComponent<ParticleSystem>();
		Child(c.Backfire.gameObject, "Flames").AddComponent<ParticleSystem>();
		c.Brakes = Child(car, "Brakes");
		c.InteriorWheel = Child(car, "InteriorWheel").transform;
		c.RPM_dash = Child(car, "RPM_dash").transform;
		c.Speed_dash = Child(car, "Speed_dash").transform;
		// One body renderer, and four rim renderers in the order FL, FR, RL, RR.
		c.body_paints = new[] { Child(car, "Body").AddComponent<MeshRenderer>() };
		c.rims_paints = rims.ToArray();
		return car;
	}

	static void Menu() {
		// Load throws away every object of the last scene, so each scene builds its own prefab.
		GameObject prefab = CarPrefab();
		var canvas = new GameObject("Canvas");
		canvas.AddComponent<Canvas>();
		Menu menu = new GameObject("Menu").AddComponent<Menu>();
		menu.CarPrefab = prefab;
		menu.MainMenuMode = true;
		menu.YoutubeLink = "https://www.youtube.com";
		menu.TwitterLink = "https://twitter.com";
		menu.PinterestLink = "https://www.pinterest.com";
		menu.InstagramLink = "https://www.instagram.com";
		menu.FacebookLink = "https://www.facebook.com";
		menu.GooglePlayLink = StoreLink;
		menu.MainMenu = Panel(canvas, "MainMenu");
		menu.TuningMenu = Panel(canvas, "TuningMenu");
		menu.EngineMenu = Panel(canvas, "EngineMenu");
		menu.EnginePartMenu = Panel(canvas, "EnginePartMenu");
		menu.SetupMenu = Panel(canvas, "SetupMenu");
		menu.WheelsMenu = Panel(canvas, "WheelsMenu");
		menu.RaceMenu = Panel(canvas, "RaceMenu");
		menu.PaintMenu = Panel(canvas, "PaintMenu");
		menu.LikeGameMenu = Panel(canvas, "LikeGameMenu");
		// These two panels start hidden, so Screen leaves them out until they are switched on.
		menu.Loading = Panel(canvas, "Loading", false);
		menu.WatchVideo = Panel(canvas, "WatchVideo", false);
		menu.Bank = Label(canvas, "Bank");
		menu.CarPower = Label(canvas, "CarPower");
		menu.engine_price = Label(menu.EnginePartMenu, "engine_price");
		menu.upgrade_text = Label(menu.EnginePartMenu, "upgrade_text");
		// The field takes the GameObject rather than the Text; its text starts as "1200$".
		menu.wheels_price = Label(menu.WheelsMenu, "wheels_price", "1200$").gameObject;
		menu.prize_text = Label(menu.RaceMenu, "prize_text");
		menu.prize_slider = Child(menu.RaceMenu, "prize_slider").AddComponent<Slider>();
		Slider[] gears = new Slider[7];
		// Seven sliders, gear1 to gear7, each with a Text named value at Handle Slide Area/Handle
		// under it.
		for (int i = 0; i < 7; i++) {
			GameObject slider = Child(menu.SetupMenu, "gear" + (i + 1));
			Label(Child(Child(slider, "Handle Slide Area"), "Handle"), "value");
			gears[i] = slider.AddComponent<Slider>();
		}
		menu.gear1 = gears[0];
		menu.gear2 = gears[1];
		menu.gear3 = gears[2];
		menu.gear4 = gears[3];
		menu.gear5 = gears[4];
		menu.gear6 = gears[5];
		menu.gear7 = gears[6];
	}

	/// <summary>What race and test_track share: the dashboard, touch controls, views and share button.</summary>
	static GameObject Hud() {
		// Returned so that Race can put its status label on the same canvas. Dash, TouchControl,
		// CamManager and Share_Screenshot each sit on their own root object.
		var canvas = new GameObject("Canvas");
		Canvas ui = canvas.AddComponent<Canvas>();
		Dash dash = new GameObject("Dash").AddComponent<Dash>();
		dash.speed = Label(canvas, "speed");
		dash.gear = Label(canvas, "gear");
		// Attach puts a RectTransform in the Transform's place.
		dash.power_band = new GameObject("power_band").AddComponent<RectTransform>();
		dash.rpm_arrow = new GameObject("rpm_arrow").AddComponent<RectTransform>();
		TouchControl touch = new GameObject("TouchControl").AddComponent<TouchControl>();
		// The pause panel starts hidden.
		touch.PauseMenu = Panel(canvas, "PauseMenu", false);
		touch.cam_manager = new GameObject("CamManager").AddComponent<CamManager>();
		Share_Screenshot share = new GameObject("Share_Screenshot").AddComponent<Share_Screenshot>();
		share.GooglePlayLink = StoreLink;
		share.canvas = ui;
		return canvas;
	}

	static void Race() {
		// The horn sits on the Race object itself; the two spawns are 4 apart on x, and the finish
		// is 400 ahead on z.
		Race race = new GameObject("Race").AddComponent<Race>();
		race.CarPrefab = CarPrefab();
		race.horn_sound = race.gameObject.AddComponent<AudioSource>();
		race.spawns = new[] { Child(race.gameObject, "Spawn0", -2f).transform, Child(race.gameObject, "Spawn1", 2f).transform };
		race.finish = Child(race.gameObject, "Finish", 0f, 0f, 400f).transform;
		race.status = Label(Hud(), "status");
	}

	static void TestTrack() {
		TestTrack track = new GameObject("TestTrack").AddComponent<TestTrack>();
		track.CarPrefab = CarPrefab();
		Hud();
	}
}
