/*
 * Starts the race scene through Race.Start and checks what the odometerHandler HUD shows and does
 * as the engine loop runs: countdown lights, gauges, lap and position labels, tyre and wing
 * colours, team radio calls, camera and control switches, pause, and the standings and scene
 * changes when a session ends. StartRace keeps the scene and its HUD in s and h, so a test that
 * calls it twice works on the second scene afterwards. Time moves only through Frame, one 0.1 s
 * step, and Run, while Green and Lap push the cars over the timing lines.
 */
using System.Linq;
using IRDS.UI;
using SA.Common.Pattern;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class HudTests
{
	RaceScene s;
	odometerHandler h;
	/// <summary>
	/// In FL, FR, RL, RR order, which is the order of the values given to Tyres.
	/// </summary>
	static readonly string[] WheelNames = { "WheelFL4", "WheelFR3", "WheelRL1", "WheelRR2" };

	RaceScene StartRace(int laps = 3, bool race = true, int mode = 1, System.Action p = null)
	{
		s = Race.Start(laps, "TireSoft", race, mode, p);
		h = s.hud;
		return s;
	}
	T OnPlayer<T>() where T : Component => s.player.GetComponent<T>();
	IRDSWheel Wheel(string n) => s.player.transform.Find(n).GetComponent<IRDSWheel>();
	GameObject DrsDetector => s.drsZone.transform.parent.gameObject;
	AudioSource Radio => h.GetComponent<AudioSource>();
	static void Frame() => EngineLoop.RunFrame(.1f);
	static void Run(float t) => RaceScene.Run(t);
	static string Scene => SceneManager.GetActiveScene().name;
	static string Join(params string[] a) => string.Join(" ", a);
	static string Texts(params UILabel[] l) => Join(l.Select(x => x.text).ToArray());
	static string[] Results(string k = "raceResult") => PlayerPrefsX.GetStringArray(k);
	/// <summary>
	/// Checks red and green to two places; tyre and wing colours run from green (0, 1) through
	/// yellow (1, 1) to red (1, 0).
	/// </summary>
	static void AssertColour(float r, float g, UIWidget w)
	{
		Assert.Equal(r, w.color.r, 2);
		Assert.Equal(g, w.color.g, 2);
	}
	/// <summary>
	/// Sets tyreTemp on as many wheels as values given, in WheelNames order, then runs one frame so
	/// the HUD recolours them.
	/// </summary>
	void Tyres(params float[] t)
	{
		for (int i = 0; i < t.Length; i++) Wheel(WheelNames[i]).tyreTemp = t[i];
		Frame();
	}

	[Fact]
	public void StartSetsUpTheHud()
	{
		StartRace();
		Assert.Equal("~4 Laps ~7 Laps ~10 Laps ~15 Laps ~30 Laps", Texts(s.pitLabels));
		// the first Update finds the wheels and colours them
		foreach (var w in new[] { h.radFL, h.radFR, h.radRL, h.radRR }) AssertColour(0, 1, w);
		Assert.False(DrsDetector.activeSelf);
		var c = OnPlayer<IRDSPlayerControls>();
		Assert.Equal(IRDSPlayerControls.ControlType.mobile, c.controlType);
		Assert.Equal((1, 1), (c.mobileControlSelected, c.initializedControl));
		var lay = h.touchCont.transform.parent;
		// Of the three control layouts, only the second is active, matching actualControl 1 from
		// Race.Start.
		Assert.Equal("False True False", Join(Enumerable.Range(0, 3).Select(i => lay.GetChild(i).gameObject.activeSelf.ToString()).ToArray()));
		Assert.True(AndroidAdMob.Client.interstitialReady);
		Assert.Equal("ca-app-pub-0000000000000000/0000000000", AndroidAdMob.Client.unitId);
		Assert.True(h.semaforo.activeSelf);
		// The countdown lasts 5 s: at 4.8 s the fifth light is on and racing is still barred, and
		// by 5.0 s every light is out and canRace is set.
		Run(4.8f);
		Assert.False(IRDSStatistics.canRace);
		Assert.True(h.tlightsOn[4].activeSelf);
		Run(.2f);
		Assert.True(IRDSStatistics.canRace);
		Assert.DoesNotContain(h.tlightsOn, l => l.activeSelf);
	}

	[Fact]
	public void PitLabelsAndTyreRangeByLapCount()
	{
		StartRace(5);
		Assert.Equal("~8 Laps ~15 Laps ~25 Laps ~30 Laps ~40 Laps", Texts(s.pitLabels));
		Tyres(.70675f); // half of Soft's five-lap range 0.275 * 5 + 0.0385, scaled once
		AssertColour(1, 1, h.radFL);
		// a championship reads "LapsChamp" and scales once too
		StartRace(5, mode: 0);
		Tyres(.70675f);
		AssertColour(1, 1, h.radFL);
		// With no Laps key the labels and tyre range are expected to match a three-lap race.
		StartRace(p: () => PlayerPrefs.DeleteKey("Laps"));
		Assert.Equal("~4 Laps ~7 Laps ~10 Laps ~15 Laps ~30 Laps", Texts(s.pitLabels));
		Tyres(.29425f); // half of 0.275 * 2 + 0.0385
		AssertColour(1, 1, h.radFL);
	}

	[Fact]
	public void QualiStart()
	{
		// In qualifying the position reads _, and keyboard control is swapped for mobile only once
		// the countdown ends, with the DRS label some 3 s later.
		StartRace(race: false);
		Assert.Equal("_", h.playerPosition.text);
		Assert.True(s.drsZone.gameObject.activeInHierarchy);
		var c = OnPlayer<IRDSPlayerControls>();
		Assert.Equal(IRDSPlayerControls.ControlType.KeyboardARA, c.controlType);
		Run(5.2f);
		Assert.Equal(IRDSPlayerControls.ControlType.mobile, c.controlType);
		Assert.False(h.alaMobileLabel.activeSelf);
		Run(3);
		Assert.True(h.alaMobileLabel.activeSelf);
	}

	[Fact]
	public void GaugesFollowTheCar()
	{
		StartRace();
		var d = OnPlayer<IRDSDrivetrain>();
		d.Rpm = 7500;
		d.turboAirPresure = 25;
		OnPlayer<IRDSCarControllInput>().CarSpeed = 50;
		foreach (var (g, t) in new[] { (0, "R"), (1, "N"), (3, "2") })
		{
			d.gear = g;
			Frame();
			// The shown gear is one below the drivetrain's: 0 reads R, 1 reads N, 3 reads 2.
			Assert.Equal(t, h.gearText.text);
		}
		Assert.Equal(.4985f, h.rpmFill.value, 4);
		Assert.Equal(.4985f, h.turboFill.value, 4);
		// A CarSpeed of 50 shows 50 * 3.6 = 180; the lap clock shows dashes before the start line
		// is crossed.
		Assert.Equal("7500 180 --.--.--", Texts(h.rpmText, h.Speed, h.currentLap));
		s.Green();
		Run(2);
		// 2.1 s is expected: the 0.1 s frame after the crossing in Green plus Run(2), shown as
		// 00:02:10.
		Assert.Equal("00:02:10", h.currentLap.text);
	}

	[Fact]
	public void SpeedInMph()
	{
		StartRace(p: () => PlayerPrefs.SetInt("speedUnit", 1));
		OnPlayer<IRDSCarControllInput>().CarSpeed = 50;
		Frame();
		// 50 in miles per hour is about 111.85, shown as 112 on both speed labels.
		Assert.Equal("112 mph", Join(h.Speed.text, h.ItemsToDisableOnEnd[5].GetComponent<UILabel>().text));
	}

	[Fact]
	public void LapChangeShowsLapsAndOpensDrs()
	{
		StartRace().Green();
		s.Lap(s.player);
		Assert.Equal("Lap 2/3 01:00:00 01:00:00", Texts(h.playerLap, h.lastLap, h.bestLapF));
		Assert.True(DrsDetector.activeSelf && h.alaMobileLabel.activeSelf);
	}

	[Fact]
	public void LapUnder40sIsUndone()
	{
		StartRace().Green();
		var ai = OnPlayer<IRDSCarControllerAI>();
		// A 30 s lap is undone, leaving lap 2 and the 60 s best, while the later 50 s lap counts
		// and becomes the best.
		s.Lap(s.player);
		s.Lap(s.player, 30);
		Assert.Equal(2, ai.GetLap());
		Assert.Equal("01:00:00 Lap 2/3 01:00:00", Join(ai.GetFastestLapTimeString(), h.playerLap.text, h.bestLapF.text));
		s.Lap(s.player, 50);
		Assert.Equal("Lap 3/3 00:50:00", Texts(h.playerLap, h.bestLapF));
	}

	[Fact]
	public void QualiAndPracticeLapLabels()
	{
		StartRace(race: false).Green();
		s.Lap(s.player);
		Assert.Equal("Quali 2/3", h.playerLap.text);
		StartRace(mode: 3).Green();
		s.Lap(s.player);
		Assert.Equal("FP 2", h.playerLap.text);
	}

	[Fact]
	public void PositionLabel()
	{
		StartRace();
		var ai = OnPlayer<IRDSCarControllerAI>();
		// The label follows racePosition with no frame run; useTotalDrivers appends the field
		// size, six cars here.
		ai.racePosition = 3;
		Assert.Equal("3", h.playerPosition.text);
		h.useTotalDrivers = true;
		ai.racePosition = 2;
		Assert.Equal("2/6", h.playerPosition.text);
	}

	[Fact]
	public void TyreAndWingColoursAndLowTyreCall()
	{
		StartRace();
		var dl = OnPlayer<damageLogic>();
		dl.frontWingDamage = .25f;
		dl.rearWingDamage = 1;
		// Soft at 3 laps: range 0.5885 (scaled once); rear wheels wear six times faster
		Tyres(0, .29425f, .0490417f, .1f);
		AssertColour(0, 1, h.radFL);
		AssertColour(1, 1, h.radFR);
		AssertColour(1, 1, h.radRL);
		AssertColour(1, 0, h.radRR);
		AssertColour(.5f, 1, h.fWing);
		AssertColour(1, 0, h.rWIng);
		Assert.Same(h.calls[0], Radio.clip);
		Assert.True(h.transform.Find("BoxCalling").gameObject.activeSelf);
		Run(5);
		// With the clip cleared, two more seconds pass without the low-tyre call being played
		// again.
		Radio.clip = null;
		Run(2);
		Assert.Null(Radio.clip);
	}

	[Fact]
	public void TeamRadioCallWaitsForTheOneOnAir()
	{
		StartRace();
		var a = Radio;
		var box = h.transform.Find("BoxCalling").GetComponent<TweenScale>();
		// The call box stays for 6 s and its clip starts about 1 s in; a second call while one is
		// on air waits until it ends.
		h.teamRadioBox(2);
		Assert.True(box.gameObject.activeSelf);
		Assert.Equal(6f, box.duration);
		Run(.9f);
		Assert.False(a.isPlaying);
		Run(.2f);
		Assert.True(a.isPlaying);
		Assert.Same(h.calls[2], a.clip);
		h.teamRadioBox(3);
		Run(4.5f);
		Assert.Same(h.calls[2], a.clip);
		Run(2);
		Assert.True(a.isPlaying);
		Assert.Same(h.calls[3], a.clip);
	}

	[Fact]
	public void CallDuringLeadInWaitsForTheOneOnAir()
	{
		StartRace();
		h.teamRadioBox(3);
		// A call made during the first call's lead-in is likewise queued behind it rather than
		// replacing it.
		h.teamRadioBox(0);
		Run(6.5f);
		Assert.Same(h.calls[3], Radio.clip);
		Run(2);
		Assert.Same(h.calls[0], Radio.clip);
		Assert.True(Radio.isPlaying);
	}

	[Fact]
	public void PitTyreChoice()
	{
		StartRace();
		h.pitWindow.SetActive(true);
		h.onChoseMegaSoft();
		Assert.False(h.pitWindow.activeSelf);
		// MegaSoft also sets the front-right grip to 2.2.
		Tyres(.066f); // half of MegaSoft's 0.055 * 2 + 0.022
		AssertColour(1, 1, h.radFL);
		Assert.Equal(2.2f, Wheel("WheelFR3").grip);
	}

	[Fact]
	public void CameraChangeCyclesModelsAndEngineVolume()
	{
		StartRace();
		var v = OnPlayer<AudioSource>();
		float far = v.volume;
		// Three presses cycle back to the full car; the near view raises the engine volume and the
		// return restores it exactly.
		h.onCamChange();
		Assert.True(h.halfCar.activeSelf && h.steeringWheel.activeSelf && h.driverScaled.activeSelf);
		Assert.False(h.fullCar.activeSelf);
		Assert.True(v.volume > far); // the nearer camera's distance is handed on
		h.onCamChange();
		h.onCamChange();
		Assert.True(h.fullCar.activeSelf);
		Assert.False(h.halfCar.activeSelf || h.steeringWheel.activeSelf || h.driverScaled.activeSelf);
		Assert.Equal(far, v.volume);
	}

	[Fact]
	public void FavouriteViewReturnsAtStart()
	{
		StartRace();
		h.onCamChange();
		h.onPause();
		// Pausing saves the current view index as favCam; favCam 2 restores a 0.1 camera distance
		// and the half car within 0.5 s of the next start.
		Assert.Equal(1, PlayerPrefs.GetInt("favCam"));
		StartRace(p: () => PlayerPrefs.SetInt("favCam", 2));
		Run(.5f);
		Assert.Equal(.1f, h.targetCam.distance);
		Assert.True(h.halfCar.activeSelf);
	}

	[Fact]
	public void PauseAndResume()
	{
		StartRace();
		var g = h.rpmText.transform.parent.gameObject;
		h.onPause();
		Assert.True(h.pauseUI.activeSelf);
		Assert.False(g.activeSelf);
		// Pause stops time and sound together; resume restores both to 1 and also closes the pit
		// window.
		Assert.Equal((0f, 0f), (Time.timeScale, AudioListener.volume));
		h.onResume();
		Assert.True(g.activeSelf);
		Assert.False(h.pauseUI.activeSelf || h.pitWindow.activeSelf);
		Assert.Equal((1f, 1f), (Time.timeScale, AudioListener.volume));
	}

	[Fact]
	public void TimeAttackBestLapSavedAndSubmitted()
	{
		StartRace(mode: 3).Green();
		s.Lap(s.player);
		var b = Singleton<GooglePlayManager>.Instance.GetLeaderBoard("lb_melbourne");
		h.onPause();
		Assert.Equal(60f, PlayerPrefs.GetFloat("0lap"), 3);
		// The 60 s best lap is saved in seconds and submitted in milliseconds, 60 * 1000 = 60000.
		Assert.Equal(60000, b.GetCurrentPlayerScore(0, 0).LongScore);
		h.onResume();
		OnPlayer<IRDSCarControllerAI>().fastestLapTime = 40;
		h.onPause();
		// A fastest lap of 40 set straight on the car is expected to change neither the saved time
		// nor the score.
		Assert.Equal(60f, PlayerPrefs.GetFloat("0lap"), 3);
		Assert.Equal(60000, b.GetCurrentPlayerScore(0, 0).LongScore);
	}

	[Fact]
	public void ControlSchemeAndTiltCamera()
	{
		StartRace(p: () => PlayerPrefs.SetInt("actualControl", 0));
		var c = OnPlayer<IRDSPlayerControls>();
		var sel = GameObject.Find("LevelLoad").GetComponent<IRDSLevelLoadVariables>().otherPlayers[0].controlAsigments;
		var cam = h.maincam.transform;
		// Seven active flags, then the saved and the live mobileControlSelected written together:
		// analog gives 22, tilt 00, tap 11.
		string St() => Join(new[] { h.tiltCont, h.touchCont, h.analogCont, h.lapelTilt, h.labelTap, h.pauseUI, h.controlUI }.Select(o => o.activeSelf ? "1" : "0").Append(sel.mobileControlSelected + "" + c.mobileControlSelected).ToArray());
		Input.acceleration = new Vector3(.25f, 0, 0);
		h.onSetAnalog();
		Run(.2f);
		Assert.Equal("0 0 1 0 1 1 0 22", St());
		Assert.Equal(0, cam.eulerAngles.z, 2);
		h.onSetTilt();
		Assert.Equal("1 0 0 1 0 1 0 00", St());
		Frame();
		Assert.Equal(359, cam.eulerAngles.z, 2); // one sample of x 0.25 in the window of ten: -1 degree
		Run(.9f);
		// After ten frames the window holds ten samples of x 0.25, so the roll reaches -10
		// degrees, read as 350.
		Assert.Equal(350, cam.eulerAngles.z, 2);
		h.onSetTap();
		Assert.Equal("0 1 0 0 1 1 0 11", St());
	}

	[Fact]
	public void TiltChosenMidRaceRollsCamera()
	{
		StartRace();
		Input.acceleration = new Vector3(.25f, 0, 0);
		h.onSetTilt();
		Run(.2f);
		// Chosen mid-race, the full -10 degree roll is expected within two frames.
		Assert.Equal(350, h.maincam.transform.eulerAngles.z, 2);
	}

	[Fact]
	public void GapToCarsAheadAndBehind()
	{
		StartRace();
		var tw = h.gapAfter.transform.parent.GetComponent<TweenScale>();
		float[] progress = { .5f, .48f, 0, 0, .49f, 0 }, lapTime = { 60, 61.7f, 60, 60, 50, 60 };
		Run(1.1f);
		Assert.False(tw.enabled);
		RaceScene.Livery(s.cars[1]).color = new Color(0, 0, 1, .5f);
		s.ShowGaps(progress, lapTime);
		// 1.23 matches 0.02 of a lap at car 1's 61.7 s lap time, 0.02 * 61.7 = 1.234; the livery
		// colour is shown with full alpha.
		Assert.Equal("2 BAS 1.23 ", Texts(h.posAfter, h.nameAfter, h.gapAfter, h.gapBefore));
		Assert.Equal(new Color(0, 0, 1), h.colorAfter.color);
		Assert.True(tw.enabled);
		s.cars[5].GetComponent<IRDSCarControllerAI>().racePosition = 1;
		OnPlayer<IRDSCarControllerAI>().racePosition = 6;
		s.ShowGaps(progress, lapTime);
		// Once the player is last, the gap before reads 0.50, 0.01 of a lap at a 50 s lap time.
		Assert.Equal("1.23 0.50 EME 5", Texts(h.gapAfter, h.gapBefore, h.nameBefore, h.posBefore));
	}

	[Fact]
	public void DrsCanEnableIcon()
	{
		StartRace();
		Assert.Equal(h.drsOff, h.drsIcon.color);
		s.cars[1].GetComponent<IRDSCarControllerAI>().racePosition = 1;
		OnPlayer<IRDSCarControllerAI>().racePosition = 2;
		OnPlayer<IRDSCarControllerAI>().SetLap(2);
		// The player is second on lap 2, 0.01 of a lap behind the leader at 60 s laps, a 0.6 s
		// gap, which is expected to light the DRS icon.
		s.DetectDrs(new[] { 1.25f, 1.26f, 0, 0, 0, 0 }, Enumerable.Repeat(60f, 6).ToArray());
		Assert.Equal(Color.white, h.drsIcon.color);
	}

	[Fact]
	public void RaceEndSavesStandingsAndLoadsResults()
	{
		StartRace(1).Green();
		s.Lap(s.player);
		Assert.Equal("Finish", h.playerLap.text);
		// The player, index 0, finishes first having completed 2 laps against the others' 1, and
		// the results scene loads between 4.7 and 5.1 s later.
		Assert.Equal("0 1 2 3 4 5|2 1 1 1 1 1|01:00:00", Join(Results()) + "|" + Join(Results("lapsCompleted")) + "|" + Results("fastestLaps")[0]);
		Assert.True(h.finalUI.activeSelf && h.positionObj[0].activeSelf);
		Assert.False(h.rpmText.gameObject.activeInHierarchy);
		Run(4.7f);
		Assert.Equal("Race", Scene);
		Run(.4f);
		Assert.Equal("RaceResults", Scene);
	}

	[Fact]
	public void PenaltiesReorderStandings()
	{
		try
		{
			StartRace(1, mode: 0, p: () => HandleGraphicsQuality.rivalsNumber = 8).Green();
			h.penaltyAfterRace = true;
			s.Lap(s.player);
			// A post-race penalty drops the player from first to sixth of eight; finally restores
			// six rivals so later tests keep six cars.
			Assert.Equal("1 2 3 4 5 0 6 7", Join(Results("raceResultChamp")));
		}
		finally { HandleGraphicsQuality.rivalsNumber = 6; }
		StartRace(1).Green();
		OnPlayer<IRDSCarControllerAI>().driveThroughPits = true;
		s.Lap(s.player);
		// A pending drive-through likewise puts the player sixth of six.
		Assert.Equal("1 2 3 4 5 0", Join(Results()));
	}

	[Fact]
	public void QualiEndSavesTimeAndLoadsQualiResults()
	{
		StartRace(1, false).Green();
		s.Lap(s.player);
		Assert.Equal(60f, PlayerPrefs.GetFloat("qualiTime"), 3);
		Assert.False(PlayerPrefs.HasKey("raceResult"));
		Run(5.2f);
		Assert.Equal("QualiResults", Scene);
	}

	[Fact]
	public void LostWheelEndsRaceAsDnfOrAbortsQuali()
	{
		StartRace().Green();
		h.wheelFlew[1] = true;
		Frame();
		// wheelFlew[1] turns the front-left indicator red and ends the race as a last-place finish
		// without the final UI.
		Assert.Equal(Color.red, h.radFL.color);
		Assert.Equal("1 2 3 4 5 0", Join(Results()));
		Assert.False(h.finalUI.activeSelf);
		Run(5.2f);
		Assert.Equal("RaceResults", Scene);
		StartRace(race: false, mode: 0);
		h.wheelFlew[2] = true;
		Run(5.2f);
		// In a championship qualifying a lost wheel saves qualiTimeChamp before QualiResults
		// loads.
		Assert.True(PlayerPrefs.HasKey("qualiTimeChamp"));
		Assert.Equal("QualiResults", Scene);
		// the results are loaded once, not once for every frame the wheel is lost
		SceneManager.LoadScene("Race");
		Run(1);
		Assert.Equal("Race", Scene);
	}

	[Fact]
	public void MenuActions()
	{
		StartRace();
		h.onPause();
		h.toMainMenu();
		Frame();
		// leaving a paused race brings the sound back
		Assert.Equal(("MainMenu", "loadingScene", 1f, 1f), (MenuUIAnimator.sceneToLoad, Scene, Time.timeScale, AudioListener.volume));
		Assert.True(s.track == null);
		SceneManager.LoadScene("Race");
		h.onPause();
		h.ResetRace();
		Assert.Equal(("Race", "loadingScene", 1f), (MenuUIAnimator.sceneToLoad, Scene, AudioListener.volume));
		h.playerLap.text = "Lap 3/5";
		// onSubtractLap lowers the current lap in the label text, 3/5 becoming 2/5.
		h.onSubtractLap();
		Assert.Equal("Lap 2/5", h.playerLap.text);
	}

	[Fact]
	public void GiveUp()
	{
		StartRace();
		h.onPause();
		h.GiveUp();
		// Giving up a race places the player last, hides the pause menu and restarts time.
		Assert.Equal("1 2 3 4 5 0", Join(Results()));
		Assert.False(h.pauseUI.activeSelf);
		Assert.Equal(1, Time.timeScale);
		StartRace(mode: 3);
		h.onPause();
		h.GiveUp();
		Assert.Equal("TimeAttackResults", Scene);
		// giving up a paused time attack restarts time and sound
		Assert.Equal((1f, 1f), (Time.timeScale, AudioListener.volume));
		Assert.False(PlayerPrefs.HasKey("raceResult"));
		SceneManager.LoadScene("Race");
		// In time attack, toMainMenu is expected to load TimeAttackResults too.
		h.toMainMenu();
		Assert.Equal("TimeAttackResults", Scene);
	}

	[Fact]
	public void SteeringWheelDisplay()
	{
		StartRace();
		var u = OnPlayer<SteeringWheelUI>();
		var d = OnPlayer<IRDSDrivetrain>();
		d.Rpm = 3500;
		d.gear = 4;
		Frame();
		Assert.Equal("3500 3 --.--.--", Join(u.rpmText.text, u.gearText.text, u.currentLap.text));
		// At 3500 rpm, the first four of the ten LEDs are lit; the shown gear is again one below
		// the drivetrain's.
		Assert.Equal(Enumerable.Range(0, 10).Select(i => i < 4), u.leds.Select(l => l.activeSelf));
		s.Green();
		Run(1);
		Assert.Equal("00:01:10", u.currentLap.text);
	}
}
