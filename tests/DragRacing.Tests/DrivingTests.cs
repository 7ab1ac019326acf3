/*
 * Drives races, test drives and the in-car controls through Game, which resets the static engine
 * state, loads a scene and feeds command lines to the game. Each test starts with Game.Start or
 * StartRace. It then sends key presses, waits and UI commands with Game.Do, and reads car fields,
 * sounds, labels and logged events. Timing checks rely on Game.RunUntil stepping the engine by its
 * fixed step, so the time windows asserted here count engine steps, not wall time.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class DrivingTests {
	/// <summary>
	/// Opens the garage with the caller's saves plus NewGame=1 and the given Prize, then presses
	/// StartRace to load the race scene. The two fixed pairs are appended after the caller's and
	/// are written later, so they override the same keys passed in saved.
	/// </summary>
	static Race StartRace(int prize, params (string, int)[] saved) {
		Game.Start(saved: saved.Concat(new[] { ("NewGame", 1), ("Prize", prize) }).ToArray());
		Game.Do("StartRace");
		return Game.Find<Race>();
	}

	/// <summary>
	/// The saved Turbo stage 5 is expected to give the bot a shaft power of 154 to 156. Both cars
	/// must sit on the two spawn x positions in either order, which is why both lists are sorted.
	/// Keys pressed during the countdown must not release the player early: both cars stay held at
	/// "Go!" and are let go together 3.38 to 3.42 seconds after the start.
	/// </summary>
	[Fact]
	public void RaceCountsDownReleasesBothCarsAndPaysAWinOnce() {
		Race race = StartRace(200, ("Car(Clone)Turbo", 5));
		Car player = Game.Player, bot = race.bot.GetComponent<Car>();
		float start = Time.time;
		Assert.Same(race.player, player.gameObject);
		Assert.Equal(race.spawns.Select(s => s.position.x).OrderBy(x => x), new[] { player.transform.position.x, bot.transform.position.x }.OrderBy(x => x));
		Assert.InRange(bot.SHP, 154, 156);
		Assert.Equal("3", race.status.text);
		Game.Do("press UpArrow", "press G");
		Assert.True(Game.RunUntil(() => race.status.text == "Go!", 3f));
		Assert.Equal(3, race.horn_sound.plays);
		Assert.True(player.WaitMode && bot.WaitMode);
		Assert.True(Game.RunUntil(() => !player.WaitMode, 0.5f));
		Assert.InRange(Time.time - start, 3.38f, 3.42f);
		Assert.False(bot.WaitMode);
		Assert.Equal(1, bot.gear);
		int botGear = 0;
		// The assignment inside the condition records the highest gear the bot reaches on the way,
		// because bot.gear read afterwards only gives its gear at the moment of the win.
		Assert.True(Game.RunUntil(() => (botGear = System.Math.Max(botGear, bot.gear)) > 0 && race.status.text == "You Win!", 30f));
		Assert.True(bot.AutoGearBox);
		Assert.Equal(1f, bot.ThrottleValue);
		Assert.True(botGear > 3);
		// Cash equal to exactly one prize, not a multiple, shows the win was paid once.
		Assert.Equal(200, PlayerPrefs.GetInt("Cash"));
		// The game goes back to the menu by itself within 3.1 seconds, and the Bank label is read
		// only after a further 0.1 seconds.
		Assert.True(Game.RunUntil(() => EngineLoop.Scene == "menu", 3.1f));
		Game.Do("wait 0.1");
		Assert.Equal("200$", Game.Text("Bank"));
	}

	/// <summary>
	/// Only the throttle is pressed and no gear is selected, so the bot is expected to finish
	/// ahead, and the bank stays at 0$.
	/// </summary>
	[Fact]
	public void RaceLostWhenTheBotIsAheadPaysNothing() {
		Race race = StartRace(500);
		Game.Do("press UpArrow");
		Assert.True(Game.RunUntil(() => race.status.text == "You Lose!", 40f));
		Assert.True(race.bot.transform.position.z > race.player.transform.position.z);
		Assert.True(Game.RunUntil(() => EngineLoop.Scene == "menu", 2.1f));
		Game.Do("wait 0.1");
		Assert.Equal("0$", Game.Text("Bank"));
	}

	/// <summary>
	/// GoTestDrive from the menu loads test_track with the player car free. Throttle plus one
	/// upshift must take it above speed 20 and past z 5 in two seconds.
	/// </summary>
	[Fact]
	public void TestDriveSpawnsTheCarFreeToDrive() {
		Game.Start();
		Game.Do("GoTestDrive");
		Assert.Equal("test_track", EngineLoop.Scene);
		Game.Do("press UpArrow", "press LeftShift", "wait 2");
		Assert.False(Game.Player.WaitMode);
		Assert.True(Game.Player.Speed > 20);
		Assert.True(Game.Player.transform.position.z > 5);
	}

	/// <summary>
	/// Each shift needs a fresh press, so the key is released and pressed again between the two
	/// upshifts. The up arrow gives full throttle, the down arrow gives full brake and shows the
	/// Brakes object, and Space puts 5000 on the rear wheel. L and G switch on launch control and
	/// the automatic box. Holding Mouse1 while moving the mouse turns the camera to about 10
	/// degrees.
	/// </summary>
	[Fact]
	public void KeyboardDrivesTheCarAndTheCameraFollows() {
		Game.Start("test_track");
		Car car = Game.Player;
		Game.Do("press UpArrow");
		Assert.Equal(1f, car.ThrottleValue);
		Game.Do("press LeftShift", "wait 3");
		Assert.Equal(1, car.gear);
		Assert.True(car.Speed > 30);
		Assert.True(car.Cam.localPosition.z > 0.1f);
		Game.Do("release LeftShift", "press LeftShift", "wait 0.1");
		Assert.Equal(2, car.gear);
		Game.Do("press LeftControl", "wait 0.1");
		Assert.Equal(1, car.gear);
		Game.Do("release UpArrow", "press DownArrow", "wait 0.1");
		Assert.Equal(1f, car.BrakeValue);
		Assert.True(car.Brakes.activeSelf);
		Game.Do("release DownArrow", "press LeftArrow", "wait 0.2");
		Assert.True(car.FL.steerAngle < -5);
		Game.Do("press Space", "wait 0.1");
		Assert.Equal(1f, car.EBrakeValue);
		Assert.Equal(5000f, car.RL.brakeTorque, 1f);
		Game.Do("press L", "press G");
		Assert.True(car.LaunchControl && car.AutoGearBox);
		Game.Do("release Space", "release LeftArrow", "wait 1", "press Mouse1", "mouse 2");
		Assert.Equal(10f, car.Cam.localEulerAngles.y, 0.5f);
	}

	/// <summary>
	/// The peak pitch is taken over one full second. top starts at zero, so the condition can never
	/// be true, and RunUntil just steps and records the maximum. Just after the peak the pitch must
	/// drop below 1. In first gear wheel power exceeds shaft power, and after six seconds the speed
	/// holds near 110/3. Lifting off plays exactly one more blow-off, and a fresh upshift press
	/// emits backfire particles and sound.
	/// </summary>
	[Fact]
	public void EngineRevsToTheLimiterPullsToTheWallAndBlowsOff() {
		Game.Start("test_track");
		Car car = Game.Player;
		Game.Do("press UpArrow");
		float top = 0f;
		Game.RunUntil(() => (top = System.Math.Max(top, car.RevEngineSound.pitch)) < 0f, 1f);
		Assert.InRange(top, 1f, 1f + 1f / 19f);
		Game.Do("wait 0.04");
		Assert.True(car.RevEngineSound.pitch < 1f);
		Game.Do("press LeftShift", "wait 0.2");
		Assert.True(car.WHP > car.SHP);
		Game.Do("wait 6");
		Assert.InRange(car.Speed, 110f / 3f - 1f, 110f / 3f + 1f);
		Assert.True(car.TurboSound.volume > 0.16f && car.FullBoostSound.volume > 0.5f);
		int blowOffs = car.BOVSound.plays;
		Game.Do("release UpArrow", "wait 1");
		Assert.Equal(blowOffs + 1, car.BOVSound.plays);
		Game.Do("release LeftShift", "press LeftShift", "wait 0.1");
		Assert.True(car.Backfire.emitted > 0 && car.BackfireSound.plays > 0);
	}

	/// <summary>
	/// Eight upshift presses from neutral stop at gear 6, and nine downshift presses stop at -1,
	/// which the dash shows as R. The extra presses must leave the gear at the end of its range.
	/// </summary>
	[Fact]
	public void ShiftsStopAtTheTopRatioAndAtReverse() {
		Game.Start("test_track");
		Car car = Game.Player;
		for (int i = 0; i < 8; i++)
			Game.Do("press LeftShift", "wait 0.1", "release LeftShift");
		Assert.Equal(6, car.gear);
		for (int i = 0; i < 9; i++)
			Game.Do("press LeftControl", "wait 0.1", "release LeftControl");
		Assert.Equal(-1, car.gear);
		Assert.Equal("R", Game.Text("gear"));
	}

	/// <summary>
	/// With the automatic box on, braking at a standstill selects reverse and backs the car up, and
	/// throttle at a standstill selects first. After six seconds the car is past second gear.
	/// Braking must then bring it down to a lower forward gear within five seconds.
	/// </summary>
	[Fact]
	public void AutomaticBoxShiftsAndTakesReverseOrFirstAtAStandstill() {
		Game.Start("test_track");
		Car car = Game.Player;
		Game.Do("press G", "press DownArrow", "wait 0.5");
		Assert.Equal(-1, car.gear);
		Assert.True(car.transform.position.z < -0.1f);
		Game.Do("release DownArrow", "press UpArrow", "wait 0.1");
		Assert.Equal(1, car.gear);
		Game.Do("wait 6");
		int top = car.gear;
		Assert.True(top > 2);
		Game.Do("release UpArrow", "press DownArrow");
		Assert.True(Game.RunUntil(() => car.gear > 0 && car.gear < top, 5f));
	}

	/// <summary>
	/// While the race countdown holds it, the bot sits in neutral with the handbrake fully on and
	/// 5000 on its rear-left wheel. After one second it has not moved from z 0.
	/// </summary>
	[Fact]
	public void WaitModeHoldsTheBotInNeutralWithTheHandbrake() {
		Race race = StartRace(100);
		Car bot = race.bot.GetComponent<Car>();
		Game.Do("wait 1");
		Assert.Equal(0, bot.gear);
		Assert.Equal(1f, bot.EBrakeValue);
		Assert.Equal(5000f, bot.RL.brakeTorque);
		Assert.Equal(0f, bot.transform.position.z);
	}

	/// <summary>
	/// On Android the keyboard is ignored, so the up arrow leaves the throttle at 0, and the car is
	/// driven by on-screen commands and tilt. A tilt of 0.4 is expected to give a steer value of
	/// 0.6. SetPause toggles the pause menu on and off, and BackToMenu loads the menu scene.
	/// </summary>
	[Fact]
	public void TouchAndTiltDriveTheCarOnAndroid() {
		Game.Start("test_track", android: true);
		Car car = Game.Player;
		Game.Do("press UpArrow");
		Assert.Equal(0f, car.ThrottleValue);
		Game.Do("SetThrottle 1", "ShiftUp", "wait 2");
		Assert.Equal(1, car.gear);
		Assert.True(car.Speed > 10);
		Game.Do("tilt 0.4");
		Assert.Equal(0.6f, car.SteerValue, 0.001f);
		Game.Do("tilt 0", "SetAxis -1");
		Assert.True(car.FL.steerAngle < 0);
		Game.Do("SetThrottle 0", "SetBrake 1");
		Assert.True(car.Brakes.activeSelf);
		Game.Do("SetEbrake 1", "ShiftDown", "wait 0.1");
		Assert.Equal(0, car.gear);
		Assert.True(car.RL.brakeTorque >= 5000f);
		Game.Do("SetPause");
		Assert.True(Game.Shown("PauseMenu"));
		Game.Do("SetPause");
		Assert.False(Game.Shown("PauseMenu"));
		Game.Do("BackToMenu");
		Assert.Equal("menu", EngineLoop.Scene);
	}

	/// <summary>
	/// The camera's first two children are the two views. ChangeView moves from the first to the
	/// second and, with two views, straight back to the first.
	/// </summary>
	[Fact]
	public void ChangeViewGoesToTheNextViewAndBackToTheFirst() {
		Game.Start("test_track");
		Transform cam = Game.Player.Cam;
		bool[] Views() => new[] { cam.GetChild(0).gameObject.activeSelf, cam.GetChild(1).gameObject.activeSelf };
		Assert.Equal(new[] { true, false }, Views());
		Game.Do("ChangeView");
		Assert.Equal(new[] { false, true }, Views());
		Game.Do("ChangeView");
		Assert.Equal(new[] { true, false }, Views());
	}

	/// <summary>
	/// The rpm arrow angle is checked against 133 minus 170 times the engine pitch, so a pitch of
	/// 0.2 puts it at 99 degrees. The speed label is about 1.4 times car.Speed: at a Speed of 30 it
	/// must read between 40 and 44. The power band is 2 high at idle and 31 after two seconds of
	/// full throttle in first.
	/// </summary>
	[Fact]
	public void DashShowsSpeedGearRpmAndPowerBand() {
		Game.Start("test_track");
		Car car = Game.Player;
		Dash dash = Game.Find<Dash>();
		Game.Do("wait 10");
		Assert.Equal("N", Game.Text("gear"));
		Assert.Equal(133f - car.RevEngineSound.pitch * 170f, dash.rpm_arrow.localEulerAngles.z, 0.5f);
		Assert.Equal(2f, dash.power_band.sizeDelta.y, 0.1f);
		Game.Do("press UpArrow", "press LeftShift", "wait 2");
		Assert.Equal("1", Game.Text("gear"));
		Assert.InRange(float.Parse(Game.Text("speed")), car.Speed * 1.4f - 2f, car.Speed * 1.4f + 2f);
		Assert.Equal(31f, dash.power_band.sizeDelta.y, 0.1f);
	}

	[Fact]
	public void ShareSavesTheScreenshotAndSendsTheIntent() {
		Game.Start("test_track", android: true);
		Game.Do("takeScreenShotAndShare", "wait 0.1", "takeScreenShotAndShare", "wait 0.1");
		string file = Application.persistentDataPath + "/ScreenShots/temp_screenshot.png";
		// Each share waits for its own capture to be written.
		Assert.Equal(new[] { "screenshot saved:", "share sent:", "screenshot saved:", "share sent:" },
			EngineLoop.Events.Where(e => e.StartsWith("screenshot") || e.StartsWith("share")).Select(e => string.Join(" ", e.Split(' ').Take(2))));
		// The first four bytes must be the PNG file signature.
		Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(file).Take(4));
		string link = Game.Find<Share_Screenshot>().GooglePlayLink;
		Assert.Contains("share sent: Intent { act=android.intent.action.SEND typ=image/png extras={android.intent.extra.STREAM=file://" + file
			+ ", android.intent.extra.TEXT=Check this game!Get it for FREE!\n" + link + ", android.intent.extra.SUBJECT=Share Screenshot!} }", EngineLoop.Events);
	}
}
