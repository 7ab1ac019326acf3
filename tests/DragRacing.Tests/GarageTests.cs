/*
 * Checks the garage menu: which panel shows after each navigation command, what parts, wheels,
 * paint and gear ratios cost and save, and how the prize slider maps to cash. Screens lists the
 * panels, and most tests assert with Screens.Where(Game.Shown) that exactly one expected panel is
 * active. Saved values passed to Game.Start set cash and owned parts. Later checks read
 * PlayerPrefs, or drive to test_track to see the saved setting reach the car.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class GarageTests {
	/// <summary>
	/// Checking against this whole list fails if a second panel is left shown.
	/// </summary>
	static readonly string[] Screens = { "MainMenu", "TuningMenu", "EngineMenu", "EnginePartMenu", "SetupMenu", "WheelsMenu", "RaceMenu", "PaintMenu" };

	/// <summary>
	/// True when child number style under the front-left wheel's rims is active.
	/// </summary>
	static bool Rim(int style) {
		return Game.Player.transform.Find("FL/Wheel/WHEEL/Rims/Rims").GetChild(style).gameObject.activeSelf;
	}

	/// <summary>
	/// Alpha is ignored, and each channel may be off by less than 0.001.
	/// </summary>
	static void AssertColor(float r, float g, float b, Color color) {
		Assert.Equal(new[] { r, g, b }, new[] { color.r, color.g, color.b }, (x, y) => System.Math.Abs(x - y) < 0.001f);
	}

	/// <summary>
	/// In the garage the car is held: not drivable, engine silent, in neutral, not moving, with 500
	/// front and 5500 rear brake torque. A fresh save shows 0$, 150 HP and a prize of 100.
	/// </summary>
	[Fact]
	public void GarageOpensWithTheDisplayCarHeldAndTheLabels() {
		Game.Start();
		Car car = Game.Player;
		Game.Do("wait 1");
		Assert.True(car.WaitMode);
		Assert.False(car.Driveble);
		Assert.Equal(0f, car.RevEngineSound.pitch);
		Assert.Equal(new[] { 500f, 500f, 5500f, 5500f }, new[] { car.FL.brakeTorque, car.FR.brakeTorque, car.RL.brakeTorque, car.RR.brakeTorque });
		Assert.Equal(0, car.gear);
		Assert.Equal(0f, car.GetComponent<Rigidbody>().velocity.magnitude);
		Assert.Equal("0$", Game.Text("Bank"));
		Assert.Equal("150 HP", Game.Text("CarPower"));
		Assert.Equal(100, PlayerPrefs.GetInt("Prize"));
		Assert.Equal(new[] { "MainMenu" }, Screens.Where(Game.Shown));
	}

	/// <summary>
	/// Seeds 0 to 29 give thirty separate starts. A one-in-three chance would show the offer about
	/// ten times, and 5 to 15 is accepted.
	/// </summary>
	[Fact]
	public void VideoOfferShowsAboutOneTimeInThree() {
		int shown = 0;
		for (int i = 0; i < 30; i++) {
			Game.Start(seed: i);
			shown += Game.Shown("WatchVideo") ? 1 : 0;
		}
		Assert.InRange(shown, 5, 15);
	}

	/// <summary>
	/// After a minute on the test track, going back shows the rate prompt and none of the panels.
	/// Closing it shows MainMenu, and a later return does not show it again.
	/// </summary>
	[Fact]
	public void RatePromptAfterAMinuteOfPlayUntilDismissed() {
		Game.Start();
		Assert.False(Game.Shown("LikeGameMenu"));
		Game.Do("GoTestDrive", "wait 60", "BackToMenu", "wait 0.1");
		Assert.Equal(new string[0], Screens.Where(Game.Shown));
		Assert.True(Game.Shown("LikeGameMenu"));
		Game.Do("CloseLikeMenu");
		Assert.Equal(new[] { "MainMenu" }, Screens.Where(Game.Shown));
		Game.Do("GoTestDrive", "BackToMenu", "wait 0.1");
		Assert.False(Game.Shown("LikeGameMenu"));
	}

	/// <summary>
	/// Turbo stage 1 costs 1050 and adds 90, so 2000 - 1050 = 950 and 150 + 90 = 240. After buying,
	/// the screen returns to EngineMenu, the car on test_track carries 90 as THP, and the menu
	/// still shows 240 HP.
	/// </summary>
	[Fact]
	public void EngineStageIsBoughtAndThePowerFollows() {
		Game.Start(saved: ("Cash", 2000));
		Game.Do("GoTuningMenu", "GoEngineMenu", "GoEnginePart Turbo", "NextStage");
		Assert.Equal("1050$", Game.Text("engine_price"));
		Assert.Equal("+ 90 HP", Game.Text("upgrade_text"));
		Game.Do("InstallStage");
		Assert.Equal("950$", Game.Text("Bank"));
		Assert.Equal("240 HP", Game.Text("CarPower"));
		Assert.Equal(new[] { "EngineMenu" }, Screens.Where(Game.Shown));
		Game.Do("GoBack", "GoBack", "GoTestDrive", "wait 0.1");
		Assert.Equal(90, Game.Player.THP);
		Game.Do("BackToMenu", "wait 0.1");
		Assert.Equal("240 HP", Game.Text("CarPower"));
	}

	/// <summary>
	/// PrevStage at stage 0 stays there with a price of 0$. The owned Exhaust stage 2 shows no
	/// price and installs free, keeping the 500 cash and raising power to 158 HP. Six NextStage
	/// presses on Pistons stop at stage 5, priced 1500, which is more than the 500 held. The
	/// install is refused: the part screen stays, cash is unchanged and nothing is saved for
	/// Pistons.
	/// </summary>
	[Fact]
	public void StagesRunFromZeroToFiveNeedTheCashAndAnOwnedOneIsFree() {
		Game.Start(saved: new[] { ("Cash", 500), ("Car(Clone)Exhaust2", 1) });
		Game.Do("GoTuningMenu", "GoEngineMenu", "GoEnginePart Exhaust", "PrevStage");
		Assert.Equal("0$", Game.Text("engine_price"));
		Game.Do("NextStage", "NextStage");
		Assert.False(Game.Shown("engine_price"));
		Game.Do("InstallStage");
		Assert.Equal("500$", Game.Text("Bank"));
		Assert.Equal("158 HP", Game.Text("CarPower"));
		Game.Do("GoEnginePart Pistons", "NextStage", "NextStage", "NextStage", "NextStage", "NextStage", "NextStage");
		Assert.Equal("1500$", Game.Text("engine_price"));
		Assert.Equal("+ 25 HP", Game.Text("upgrade_text"));
		Game.Do("InstallStage");
		Assert.Equal(new[] { "EnginePartMenu" }, Screens.Where(Game.Shown));
		Assert.Equal(500, PlayerPrefs.GetInt("Cash"));
		Assert.Equal(0, PlayerPrefs.GetInt("Car(Clone)Pistons"));
	}

	/// <summary>
	/// Labels collects every "value" text in scene order, seven in all, each printed with two
	/// decimals. Set1Gear and Set6Gear change the first and sixth entries, and the car on
	/// test_track gets the six ratios.
	/// </summary>
	[Fact]
	public void GearboxRatiosAreSavedAndUsedWhenTheCarNextStarts() {
		Game.Start();
		Game.Do("GoTuningMenu", "GoSetupMenu");
		string[] Labels() => EngineLoop.Objects.Where(go => go.name == "value").Select(go => go.GetComponent<UnityEngine.UI.Text>().text).ToArray();
		Assert.Equal(new[] { "3.00", "2.20", "1.70", "1.35", "1.10", "0.90", "0.00" }, Labels());
		Game.Do("Set1Gear 3.6", "Set6Gear 0.8");
		Assert.Equal(new[] { "3.60", "2.20", "1.70", "1.35", "1.10", "0.80", "0.00" }, Labels());
		Game.Do("GoBack", "GoBack", "GoTestDrive", "wait 0.1");
		Assert.Equal(new[] { 3.6f, 2.2f, 1.7f, 1.35f, 1.1f, 0.8f }, Game.Player.gears);
	}

	/// <summary>
	/// Style 1 costs 1200, so 1500 leaves 300. Going back without buying puts the stock rim back,
	/// while buying keeps the new rim and returns to TuningMenu.
	/// </summary>
	[Fact]
	public void WheelsArePreviewedBoughtAndPutBack() {
		Game.Start(saved: ("Cash", 1500));
		Game.Do("GoTuningMenu", "GoWheelsMenu");
		Assert.False(Game.Shown("wheels_price"));
		Game.Do("NextWheel");
		Assert.True(Game.Shown("wheels_price"));
		Assert.True(Rim(1) && !Rim(0));
		Game.Do("GoBack");
		Assert.True(Rim(0) && !Rim(1));
		Game.Do("GoWheelsMenu", "NextWheel", "InstallWheel");
		Assert.Equal("300$", Game.Text("Bank"));
		Assert.True(Rim(1) && !Rim(0));
		Assert.Equal(new[] { "TuningMenu" }, Screens.Where(Game.Shown));
	}

	/// <summary>
	/// PrevWheel at style 0 stays at 0, and seven NextWheel presses stop at 6. Style 6 can't be
	/// bought with 1000, so the screen stays on WheelsMenu. Stepping back to the owned style 3
	/// shows no price, installs free and saves 3 as the rims.
	/// </summary>
	[Fact]
	public void WheelStylesRunFromZeroToSixNeedTheCashAndAnOwnedOneIsFree() {
		Game.Start(saved: new[] { ("Cash", 1000), ("Car(Clone)Wheel3", 1) });
		Game.Do("GoTuningMenu", "GoWheelsMenu", "PrevWheel");
		Assert.True(Rim(0));
		Game.Do("NextWheel", "NextWheel", "NextWheel", "NextWheel", "NextWheel", "NextWheel", "NextWheel", "InstallWheel");
		Assert.True(Rim(6));
		Assert.Equal(new[] { "WheelsMenu" }, Screens.Where(Game.Shown));
		Game.Do("PrevWheel", "PrevWheel", "PrevWheel");
		Assert.False(Game.Shown("wheels_price"));
		Game.Do("InstallWheel");
		Assert.Equal(1000, PlayerPrefs.GetInt("Cash"));
		Assert.Equal(3, PlayerPrefs.GetInt("Car(Clone)Rims"));
	}

	/// <summary>
	/// A preview colours only the chosen part, and GoBack drops it. Saving the rims colour takes
	/// 200 of the 300. A second save with 100 left is refused: the screen stays on PaintMenu, and
	/// going back restores the white body.
	/// </summary>
	[Fact]
	public void PaintIsPreviewedOnOnePartSavedForItsPriceAndDroppedOnGoBack() {
		Game.Start(saved: ("Cash", 300));
		Car car = Game.Player;
		Game.Do("GoPaintMenu", "SetHUE 120", "SetS 1", "SetV 1");
		AssertColor(0, 1, 0, car.BodyColor);
		AssertColor(1, 1, 1, car.RimsColor);
		Game.Do("GoBack");
		AssertColor(1, 1, 1, car.BodyColor);
		Game.Do("GoPaintMenu", "SetPaintPart Rims", "SetHUE 240", "SetS 1", "SetV 1", "SaveColor");
		AssertColor(0, 0, 1, car.rims_paints[3].material.color);
		AssertColor(1, 1, 1, car.body_paints[0].material.color);
		Assert.Equal("100$", Game.Text("Bank"));
		Game.Do("GoPaintMenu", "SetHUE 0", "SaveColor");
		Assert.Equal(new[] { "PaintMenu" }, Screens.Where(Game.Shown));
		Game.Do("GoBack");
		AssertColor(1, 1, 1, car.BodyColor);
		Assert.Equal(100, PlayerPrefs.GetInt("Cash"));
	}

	/// <summary>
	/// Hue 30 falls in the first 60-degree segment. With s 0.5 and v 1, red is 1, blue is 1 - 0.5 =
	/// 0.5, and green is halfway at 0.75. Zero saturation gives a grey equal to the value, and a
	/// hue of 400, past 360, is expected to give black.
	/// </summary>
	[Fact]
	public void HueSegmentsSaturationAndValueMakeTheColour() {
		Game.Start();
		Game.Do("GoPaintMenu");
		Color Paint(float h, float s, float v) {
			Game.Do("SetHUE " + h, "SetS " + s, "SetV " + v);
			return Game.Player.BodyColor;
		}
		AssertColor(1, 0.75f, 0.5f, Paint(30, 0.5f, 1));
		AssertColor(0.5f, 1, 0, Paint(90, 1, 1));
		AssertColor(0, 0.5f, 0.25f, Paint(150, 1, 0.5f));
		AssertColor(0, 0.5f, 1, Paint(210, 1, 1));
		AssertColor(0.5f, 0, 1, Paint(270, 1, 1));
		AssertColor(1, 0, 0.5f, Paint(330, 1, 1));
		AssertColor(0.4f, 0.4f, 0.4f, Paint(330, 0, 0.4f));
		AssertColor(0, 0, 0, Paint(400, 1, 1));
	}

	/// <summary>
	/// The default prize reads 100$, and slider value 4 gives 500$. StartRace shows the loading
	/// screen, loads the race scene and saves the prize.
	/// </summary>
	[Fact]
	public void RaceMenuSetsThePrizeAndStartsTheRace() {
		Game.Start();
		Game.Do("GoRaceMenu");
		Assert.Equal("100$", Game.Text("prize_text"));
		Game.Do("SetPrize 4");
		Assert.Equal("500$", Game.Text("prize_text"));
		GameObject loading = Game.Find<Menu>().Loading;
		Game.Do("StartRace");
		Assert.True(loading.activeSelf);
		Assert.Equal("race", EngineLoop.Scene);
		Assert.Equal(500, PlayerPrefs.GetInt("Prize"));
	}

	/// <summary>
	/// Prize = (slider + 1) * 100, with the slider value cut down to a whole number. So 300 reads
	/// back as 2, 0.9 pays 100, and 3.5 pays 400, which reads back as 3.
	/// </summary>
	[Fact]
	public void PrizeSliderMapsBothWays() {
		Game.Start(saved: new[] { ("NewGame", 1), ("Prize", 300) });
		Game.Do("GoRaceMenu");
		Assert.Equal(2f, Game.Find<Menu>().prize_slider.value);
		Game.Do("SetPrize 0.9");
		Assert.Equal(100, PlayerPrefs.GetInt("Prize"));
		Game.Do("SetPrize 3.5", "GoBack", "GoRaceMenu");
		Assert.Equal("400$", Game.Text("prize_text"));
		Assert.Equal(3f, Game.Find<Menu>().prize_slider.value);
	}

	/// <summary>
	/// Each link command logs one "open URL" event, in the order called. RateGame also saves
	/// RateGame as 1, and ExitGame shows the loading screen and requests quit.
	/// </summary>
	[Fact]
	public void LinksOpenTheirAddressesAndExitQuits() {
		Game.Start();
		Game.Do("GoYoutube", "GoTwitter", "GoPinterest", "GoInstagram", "RateGame");
		Menu menu = Game.Find<Menu>();
		string[] links = { menu.YoutubeLink, menu.TwitterLink, menu.PinterestLink, menu.InstagramLink, menu.GooglePlayLink };
		Assert.Equal(links.Select(link => "open URL: " + link), EngineLoop.Events.Where(e => e.StartsWith("open URL")));
		Assert.Equal(1, PlayerPrefs.GetInt("RateGame"));
		Game.Do("ExitGame");
		Assert.True(menu.Loading.activeSelf);
		Assert.True(EngineLoop.QuitRequested);
	}

	/// <summary>
	/// Each trip goes in, then back one level at a time to MainMenu, so the next trip starts from
	/// the main panel. After every GoBack exactly one panel must show.
	/// </summary>
	[Fact]
	public void GoBackGoesBackExactlyOneLevel() {
		Game.Start();
		var trips = new[] {
			(new[] { "GoTuningMenu", "GoEngineMenu", "GoEnginePart ECU" }, new[] { "EngineMenu", "TuningMenu", "MainMenu" }),
			(new[] { "GoTuningMenu", "GoSetupMenu" }, new[] { "TuningMenu", "MainMenu" }),
			(new[] { "GoTuningMenu", "GoWheelsMenu" }, new[] { "TuningMenu", "MainMenu" }),
			(new[] { "GoPaintMenu" }, new[] { "MainMenu" }),
			(new[] { "GoRaceMenu" }, new[] { "MainMenu" }),
		};
		foreach (var (way, back) in trips) {
			Game.Do(way);
			foreach (string screen in back) {
				Game.Do("GoBack");
				Assert.Equal(new[] { screen }, Screens.Where(Game.Shown));
			}
		}
	}
}
