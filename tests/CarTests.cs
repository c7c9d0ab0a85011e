/*
 * Xunit checks on the car scripts in a race scene: tyre, wing, suspension and halo setup from
 * saved prefs, tyre wear and dirt, DRS and auto-brake zones, pit stops, lap counting, wrong-way
 * disqualification, heat distortion and bump damage. Each test starts its own race with
 * Race.Start, some setting PlayerPrefs or the static auto-brake flag in its prefs callback. The
 * tests then change inputs, speeds or wheel fields, or pass cars through trigger zones, and run
 * simulated time with Frames before reading component state. The helpers reach car parts by fixed
 * child paths, so renaming a child in the car breaks them.
 */
using IRDS.UI;
using UnityEngine;
using Xunit;

public class CarTests
{
	static readonly string[] WheelNames = { "WheelRL1", "WheelRR2", "WheelFR3", "WheelFL4" };
	/// <summary>
	/// Runs the race scene for t seconds, 0.1 by default; scripts react to a changed field or
	/// position only once steps run, so most changes are followed by Frames.
	/// </summary>
	static void Frames(float t = .1f) => RaceScene.Run(t);
	static T Part<T>(Component c) where T : Component => c.GetComponent<T>();
	/// <summary>
	/// Teleports c onto t's world position, then runs one step so a trigger at that spot can see
	/// the car.
	/// </summary>
	static void MoveTo(Component c, Component t) { c.transform.position = t.transform.position; Frames(); }
	static Transform Halo(Component c) => c.transform.Find("Body/MainBody/Center/F14T_RIGGED/F14TEXTERIOR_LOD0/HaloLods(Clone)");
	static Material MaterialAt(Component c, string p) => c.transform.Find(p).GetComponent<MeshRenderer>().sharedMaterial;
	static Material Tyre(Component c, int i) => c.transform.Find(WheelNames[i] + "/Tire").GetChild(0).GetComponent<MeshRenderer>().sharedMaterial;
	static float Lift(Component c, string w) => c.transform.Find(w).GetComponent<IRDSWing>().liftCoefficient;
	static GameObject Distorter(Component c) => c.transform.Find("HeatDistortion(Clone)").gameObject;
	/// <summary>
	/// Sets tyreTemp on idsw[0] to idsw[3] from t, which must hold four values, and runs a step;
	/// the wear tests compare these values against the tyre range.
	/// </summary>
	static void Temps(RaceScene s, params float[] t) { for (int i = 0; i < 4; i++) s.player.idsw[i].tyreTemp = t[i]; Frames(); }

	[Fact]
	public void CarSetUpGivesTyresVentsAndAiTyres()
	{
		var s = Race.Start(tire: "TireHard");
		var p = s.player;
		for (int i = 0; i < 4; i++) Assert.Equal("TireHard", Tyre(p, i).name);
		Assert.All(p.idsw, w => Assert.Equal(1.8f, w.grip));
		Assert.NotNull(p.transform.Find("WheelFR3/Caliper/BrakeVentFR(Clone)"));
		Assert.NotNull(p.transform.Find("WheelFL4/Caliper/BrakeVentFL(Clone)"));
		Assert.NotNull(Halo(p));
		var c = s.cars[1];
		var m = Tyre(c, 0);
		// The " (Instance)" suffix is what the Renderer.material getter appends, so the AI tyre
		// material is one renderer's copy of the material named 1, shared by all four tyres and
		// their LOD1 meshes.
		Assert.Equal("1 (Instance)", m.name);
		for (int i = 0; i < 4; i++)
		{
			Assert.Same(m, Tyre(c, i));
			Assert.Same(m, MaterialAt(c, WheelNames[i] + "/CamberTransform/Tire/Tire_LOD1"));
		}
		Assert.All(c.idsw, w => { Assert.Equal(4f, w.maxGrip); Assert.Equal(20000f, w.brakeFrictionTorque); w.grip = 3; });
		Assert.Null(c.transform.Find("WheelFR3/Caliper/BrakeVentFR(Clone)"));
		Assert.False(Part<EngineAudio>(c).enabled);
		// a spawned copy (wheels at grip 3, a LOD sibling on one tyre, which the scene lacks) gets the shader and grip 2
		RaceScene.Add<MeshRenderer>(c.transform.Find("WheelRL1/Tire").gameObject, "L1").sharedMaterial = new Material((Shader)null);
		var k = Object.Instantiate(c.gameObject);
		// Instantiating switches the added LOD renderer's material to the tireShaderSimple shader
		// at once, while the grip of 2 appears only after a step.
		Assert.Same(Resources.Load("tireShaderSimple"), MaterialAt(k.transform, "WheelRL1/Tire/L1").shader);
		Frames();
		Assert.All(k.GetComponentsInChildren<IRDSWheel>(), w => Assert.Equal(2f, w.grip));
	}

	[Fact]
	public void WingSuspensionAndHaloFollowSavedSetup()
	{
		// Each tuple holds the front-wing setup, the suspension setup, the expected front lift and
		// the expected travel; the rear wing is saved as 2 - f, so its lift is the negation.
		foreach (var (f, su, d, tr) in new[] { (0, 0, -.1f, -.004f), (2, 2, .1f, .02f) })
		{
			var s = Race.Start(prefs: () =>
			{
				PlayerPrefs.SetInt("fwingSetup", f);
				PlayerPrefs.SetInt("rwingSetup", 2 - f);
				PlayerPrefs.SetInt("suspensionSetup", su);
				// Halo is saved as 1 only when f is 0, and that run expects no halo, so a saved 1
				// leaves the halo off.
				PlayerPrefs.SetInt("Halo", f == 0 ? 1 : 0);
			});
			foreach (var c in new[] { s.player, s.cars[1] })
			{
				Assert.Equal(d, Lift(c, "FrontWing"), 5);
				Assert.Equal(-d, Lift(c, "RearWing"), 5);
				Assert.All(c.idsw, w => Assert.Equal(tr, w.suspensionTravel, 5));
				Assert.Equal(f > 0, (bool)Halo(c));
			}
		}
	}

	[Fact]
	public void TyreWearLowersGripPastRangeRearFollows()
	{
		// 3 laps: Soft range 0.275*2 = 0.55, decay 0.0385, fresh grip 2.0
		var s = Race.Start();
		var w = s.player.idsw;
		// idsw[2] gets .56925, which is .01925 past the 0.55 range, or half a 0.0385 decay, so its
		// grip falls 0.5 from 2.0 to 1.5; idsw[0] and idsw[1] take the grip of idsw[2] and idsw[3]
		// whatever their own value of 5.
		Temps(s, 5, 5, .56925f, .29425f);
		Assert.Equal(1.5f, w[2].grip, 4);
		Assert.Equal(1.5f, w[0].grip, 4);
		Assert.Equal(2f, w[3].grip);
		Assert.Equal(2f, w[1].grip);
		// FL is half-way through the car's range 0.5885: the HUD shows 50% wear (twice-scaled HUD: 74%)
		var col = s.hud.radFL.color;
		Assert.Equal(1f, col.r, 3);
		Assert.Equal(1f, col.g, 3);
		// A value of 1 is 0.45 past the range, near 11.7 decays, yet grip stops at 1.4 on all four
		// wheels.
		Temps(s, 0, 0, 1, 1);
		Assert.All(w, x => Assert.Equal(1.4f, x.grip, 5));
	}

	[Fact]
	public void TyreRangeScalesWithLapCount()
	{
		// The tuples are mode, race laps, saved Laps and expected range: 2 laps give 0.275, 4 give
		// 0.55 and 5 give 1.375. In mode 0 the range follows the race's lap count, not the saved
		// one, so 5 laps with Laps 3 still give 1.375. Each run puts idsw[2] half a decay past r,
		// so a grip of 1.5 confirms the range.
		foreach (var (m, l, o, r) in new[] { (1, 2, 2, .275f), (1, 4, 4, .55f), (1, 5, 5, 1.375f), (0, 5, 3, 1.375f), (0, 4, 5, .55f) })
		{
			var s = Race.Start(l, mode: m, prefs: () => PlayerPrefs.SetInt("Laps", o));
			Temps(s, 0, 0, r + .01925f, 0);
			Assert.Equal(1.5f, s.player.idsw[2].grip, 3);
		}
	}

	[Fact]
	public void DrsZoneRemovesDragUntilThrottleLift()
	{
		var s = Race.Start(race: false);
		var p = s.player;
		var ar = Part<IRDSAerodynamicResistance>(p);
		var inp = Part<IRDSCarControllInput>(p);
		inp.throttleInput = 1;
		// The AI car's pass leaves the zone active, while the player's pass switches it off; from
		// then on drag stays zero and the icon stays lit until the throttle is lifted.
		s.Pass(s.cars[1], s.drsZone);
		Assert.True(s.drsZone.gameObject.activeSelf);
		s.Pass(p, s.drsZone);
		Assert.False(s.drsZone.gameObject.activeSelf);
		Frames(.3f);
		Assert.Equal(Vector3.zero, ar.coefficients);
		Assert.Equal(new Color(241f / 255, 1, 0), s.hud.drsIcon.color);
		inp.throttleInput = 0;
		Frames();
		Assert.Equal(new Vector3(.5f, .8f, .3f), ar.coefficients);
		Assert.Equal(new Color(68f / 255, 68f / 255, 68f / 255), s.hud.drsIcon.color);
	}

	[Fact]
	public void DrsZoneQualiStaysAndBrakeEndsDrs()
	{
		var s = Race.Start();
		var z = s.drsZone;
		// In this race the zone's parent starts inactive, so the test activates it and retags the
		// zone as the quali kind.
		Assert.False(z.transform.parent.gameObject.activeSelf);
		z.transform.parent.gameObject.SetActive(true);
		z.tag = "drsZoneQuali";
		var ar = Part<IRDSAerodynamicResistance>(s.player);
		var inp = Part<IRDSCarControllInput>(s.player);
		inp.throttleInput = 1;
		// an AI car in the zone logs no error
		Assert.Empty(SmallScene.Log(() => s.Pass(s.cars[1], z)));
		// Under that tag the player's pass leaves the zone active, unlike the zone in the test
		// above, and a brake input of .5 with the throttle still at 1 closes DRS.
		s.Pass(s.player, z);
		Assert.True(z.gameObject.activeSelf);
		Assert.Equal(Vector3.zero, ar.coefficients);
		inp.brake = .5f;
		Frames();
		Assert.Equal(new Vector3(.5f, .8f, .3f), ar.coefficients);
	}

	[Fact]
	public void AutoBrakeZoneCapsSpeedAndRestores()
	{
		var s = Race.Start(prefs: () => autoBrakeLogic.autoBrakeEnabled = true);
		var p = s.player;
		var inp = Part<IRDSCarControllInput>(p);
		var dt = Part<IRDSDrivetrain>(p);
		var rb = Part<Rigidbody>(p);
		Assert.Equal(1f, inp.steerHelpFactor);
		// The zone's cap lies between these speeds: at 28 a step cuts throttle and throttleInput
		// to 0 and brakes at .2, while at 26 a throttle of 1 is left alone.
		rb.velocity = new Vector3(0, 0, 28);
		MoveTo(p, s.brakeZone);
		Assert.True(autoBrakeLogic.isAutoBraking);
		Assert.Equal(.8f, inp.ABSSlip);
		Assert.Equal(new[] { 9000f, 9000f, 13000f, 13000f }, System.Array.ConvertAll(p.idsw, w => w.brakeFrictionTorque));
		dt.throttle = dt.throttleInput = 1;
		Frames();
		Assert.Equal(0f, dt.throttle + dt.throttleInput);
		Assert.Equal(.2f, inp.brake);
		rb.velocity = new Vector3(0, 0, 26);
		dt.throttle = 1;
		Frames();
		Assert.Equal(1f, dt.throttle);
		MoveTo(p, s.lapHalf);
		Assert.False(autoBrakeLogic.isAutoBraking);
		Assert.Equal(.7f, inp.ABSSlip);
		Assert.Equal(new[] { 4000f, 4000f, 15000f, 15000f }, System.Array.ConvertAll(p.idsw, w => w.brakeFrictionTorque));
		Frames();
		Assert.Equal(1f, dt.throttle);
		// an "80" zone caps at 22
		s.brakeZone.tag = "80";
		MoveTo(p, s.brakeZone);
		// The car is still at the 26 set above, which is over the 22 cap, so the throttle is cut.
		Frames();
		Assert.Equal(0f, dt.throttle);
	}

	[Fact]
	public void AutoBrakeOffIgnoresZoneAndSteerHelpFollowsSetting()
	{
		var s = Race.Start();
		var p = s.player;
		var dt = Part<IRDSDrivetrain>(p);
		var inp = Part<IRDSCarControllInput>(p);
		Part<Rigidbody>(p).velocity = new Vector3(0, 0, 40);
		dt.throttle = 1;
		MoveTo(p, s.brakeZone);
		Frames();
		Assert.Equal(1f, dt.throttle);
		// With the flag off, a car at 40 in the zone keeps full throttle, ABS slip 0 and a torque
		// of 10000 on every wheel.
		Assert.False(autoBrakeLogic.isAutoBraking);
		Assert.Equal(0f, inp.ABSSlip);
		Assert.All(p.idsw, w => Assert.Equal(10000f, w.brakeFrictionTorque));
		// The static flag is read while the race runs: turning it on gives steer help 1 after one
		// step, and turning it off gives .01.
		autoBrakeLogic.autoBrakeEnabled = true;
		Frames();
		Assert.Equal(1f, inp.steerHelpFactor);
		autoBrakeLogic.autoBrakeEnabled = false;
		Frames();
		Assert.Equal(.01f, inp.steerHelpFactor);
	}

	[Fact]
	public void PitStopFitsChosenTyresAndRepairsWings()
	{
		var s = Race.Start();
		var p = s.player;
		var h = s.hud;
		var d = Part<damageLogic>(p);
		var rb = Part<Rigidbody>(p);
		var fl = Part<IRDSWheel>(d.wheelFL.transform);
		d.frontWingDamage = d.rearWingDamage = .5f;
		s.Pass(p, s.pitEntrance);
		Assert.True(h.pitWindow.activeSelf);
		p.setTireRange("TireHard");
		// The stop does not complete while the constraints are FreezeAll, even after the lifted
		// wheel is back down. Setting them to None finishes it, which repairs both wings and fits
		// the tyres chosen by setTireRange.
		fl.onGround = false;
		rb.constraints = RigidbodyConstraints.FreezeAll;
		Frames();
		fl.onGround = true;
		Frames();
		Assert.True(h.pitWindow.activeSelf);
		Assert.Equal(.5f, d.rearWingDamage);
		rb.constraints = RigidbodyConstraints.None;
		Frames();
		Assert.False(h.pitWindow.activeSelf);
		Assert.Equal(0f, d.frontWingDamage + d.rearWingDamage);
		foreach (var w in WheelNames) Assert.Equal("TireHard", p.transform.Find(w + "/CamberTransform/Tire").GetChild(0).GetComponent<MeshRenderer>().sharedMaterial.name);
		Assert.All(p.idsw, w => { Assert.Equal(1.8f, w.maxGrip); Assert.Equal(1.8f, w.grip); });
		// A normal pit exit clears alreadySaid entries 0 to 2 and keeps entry 3; after a
		// drive-through, the exit clears driveThroughPits and entry 3 while entry 0 stays set.
		var a = h.alreadySaid;
		a[0] = a[1] = a[3] = true;
		s.Pass(p, s.pitExit);
		Assert.Equal(new[] { false, false, false, true }, a);
		Assert.Equal(AnimationOrTween.Direction.Reverse, s.driveThrough.direction);
		var ai = Part<IRDSCarControllerAI>(p);
		ai.driveThroughPits = a[0] = true;
		s.Pass(p, s.pitExit);
		Assert.False(ai.driveThroughPits);
		Assert.Equal(new[] { true, false, false, false }, a);
	}

	[Fact]
	public void AiAsksToPitAtSectorOneOnBoxLap()
	{
		var s = Race.Start();
		// cars[1] is put on lap 2 and cars[2] on lap 3; only the lap-2 car asks to pit, and it
		// sets the input's goPits, not the car's goPit.
		for (int i = 1; i < 3; i++)
		{
			Part<IRDSCarControllerAI>(s.cars[i]).SetLap(i + 1);
			s.Pass(s.cars[i], s.sectorOne);
		}
		Assert.True(Part<IRDSCarControllInput>(s.cars[1]).goPits);
		Assert.False(s.cars[1].goPit);
		Assert.False(Part<IRDSCarControllInput>(s.cars[2]).goPits);
	}

	[Fact]
	public void LapTriggersAdvanceLapOnceAndTellHud()
	{
		var s = Race.Start(5).Green();
		var p = s.player;
		var ai = Part<IRDSCarControllerAI>(p);
		// The first crossing, after 59 s, counts lap 1; each later crossing that counts follows a
		// pass of sectorOne or lapHalf.
		Frames(59);
		s.Pass(p, s.lapLine);
		Assert.Equal(1, ai.GetLap());
		s.Pass(p, s.sectorOne);
		s.Pass(p, s.lapLine);
		Assert.Equal("Lap 2/5", s.hud.playerLap.text);
		Frames(59);
		s.Pass(p, s.lapHalf);
		s.Pass(p, s.lapLine);
		Assert.Equal(3, ai.GetLap());
		Assert.Equal("Lap 3/5", s.hud.playerLap.text);
		// a lap the controller already counted is not advanced again
		s.Pass(p, s.sectorOne);
		ai.SetLap(4);
		s.Pass(p, s.lapLine);
		Assert.Equal(4, ai.GetLap());
		Assert.Equal("Lap 3/5", s.hud.playerLap.text);
	}

	[Fact]
	public void WrongWayBannerCountsDownAndClears()
	{
		var s = Race.Start();
		var ai = Part<IRDSCarControllerAI>(s.player);
		ai.wrongWay = true;
		Frames(1.9f);
		Assert.False(s.hud.wwayOb.activeSelf);
		// After 4.6 s of going the wrong way, 12 - 4.6 = 7.4 s remain and the banner shows 7, so
		// the count is rounded down; at 1.9 s the banner was not yet up.
		Frames(2.7f);
		Assert.True(s.hud.wwayOb.activeSelf);
		Assert.Equal("WRONG WAY!\nDisqualified in 7", s.hud.wwayOb.GetComponentInChildren<UILabel>().text);
		ai.wrongWay = false;
		Frames();
		Assert.False(s.hud.wwayOb.activeSelf);
	}

	[Fact]
	public void WrongWayDisqualifiesAfter12sAsDnf()
	{
		var s = Race.Start();
		var ai = Part<IRDSCarControllerAI>(s.player);
		ai.wrongWay = true;
		Frames(5);
		ai.wrongWay = false;
		Frames();
		// The first 5 s do not carry over: one right-way step resets the timer, so there is no
		// result at 11.8 s of the new run, but there is one at 12.2 s.
		ai.wrongWay = true;
		Frames(11.8f);
		Assert.False(PlayerPrefs.HasKey("raceResult"));
		Frames(.4f);
		Assert.Equal(new[] { "1", "2", "3", "4", "5", "0" }, PlayerPrefsX.GetStringArray("raceResult"));
		// the standings are saved once
		PlayerPrefs.DeleteKey("raceResult");
		Frames();
		Assert.False(PlayerPrefs.HasKey("raceResult"));
		// The results scene is not yet loaded 16.9 s into this run but is by 17.6 s, about 5 s
		// after the standings were saved.
		Frames(4.6f);
		Assert.NotEqual("RaceResults", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		Frames(.7f);
		Assert.Equal("RaceResults", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void LookAheadLoweredAndRestored()
	{
		var s = Race.Start();
		var c = s.cars[1];
		var ai = Part<IRDSCarControllerAI>(c);
		ai.LOOKAHEAD_FACTOR = .8f;
		s.Pass(c, s.lookAheadIn);
		Assert.Equal(.3f, ai.LOOKAHEAD_FACTOR);
		s.Pass(c, s.lookAheadOut);
		Assert.Equal(.8f, ai.LOOKAHEAD_FACTOR);
	}

	[Fact]
	public void TyresGetDirtyOnSandGrassAndClean()
	{
		var s = Race.Start();
		var p = s.player;
		foreach (var w in p.idsw) w.currentMaterial = new PhysicMaterial("sandGrass");
		// checkTerrain runs every 10th FixedUpdate, one wheel per call: 81 steps give each wheel 2 visits
		Frames(8);
		for (int i = 0; i < 4; i++) Assert.Equal(.1f, Tyre(p, i).color.a, 4);
		// Wheels on asphalt and wheels with no ground material both get cleaner, each tyre's alpha
		// falling from .1 to .09 over 4 s.
		for (int i = 0; i < 4; i++) p.idsw[i].currentMaterial = i < 2 ? new PhysicMaterial("asphalt") : null;
		Frames(4);
		for (int i = 0; i < 4; i++) Assert.Equal(.09f, Tyre(p, i).color.a, 4);
	}

	[Fact]
	public void HeatDistortionShownOnlyAtLowSpeed()
	{
		var s = Race.Start(prefs: () => PlayerPrefs.SetInt("GraphicsLevel", 1));
		var rb = Part<Rigidbody>(s.player);
		Assert.True(Distorter(s.player).activeSelf);
		// The limit is 5: at 5.1 the distorter hides, and at exactly 5 it shows again.
		rb.velocity = new Vector3(0, 0, 5.1f);
		Frames();
		Assert.False(Distorter(s.player).activeSelf);
		rb.velocity = new Vector3(0, 0, 5);
		Frames();
		Assert.True(Distorter(s.player).activeSelf);
		// An AI car's distorter stays off when the car slows from 6 to 0, where the player's would
		// come back.
		var c = s.cars[1];
		Part<Rigidbody>(c).velocity = new Vector3(0, 0, 6);
		Frames();
		Part<Rigidbody>(c).velocity = Vector3.zero;
		Frames();
		Assert.False(Distorter(c).activeSelf);
	}

	[Fact]
	public void HeatDistortionHiddenWithLowGraphics()
	{
		var s = Race.Start();
		Frames();
		Assert.False(Distorter(s.player).activeSelf);
	}

	[Fact]
	public void BumpDamagesWingAndGivesDriveThroughHardHitLosesWheel()
	{
		var s = Race.Start().Green();
		var h = s.hud;
		var d = Part<damageLogic>(s.player);
		var ai = Part<IRDSCarControllerAI>(s.player);
		var radio = Part<AudioSource>(h);
		// hit from behind by the car in P2, at half the break speed: rear wing only, no call, no drive-through
		s.Bump(s.cars[1], s.player, 15);
		Assert.Equal((0f, .5f), (d.frontWingDamage, d.rearWingDamage));
		Assert.False(ai.driveThroughPits);
		Assert.Null(radio.clip);
		// into the back of the car ahead
		Part<IRDSCarControllerAI>(s.cars[1]).racePosition = 1;
		ai.racePosition = 2;
		// Damage is the bump speed over the break speed of 30: 15 gave .5 on the rear wing, and 20
		// gives 2/3 on the front wing.
		s.Bump(s.player, s.cars[1], 20);
		Assert.Equal(2f / 3, d.frontWingDamage, 5);
		Assert.Equal("RGBA(1.000, 0.667, 0.000, 1.000)", h.fWing.color.ToString());
		Assert.Same(h.calls[1], radio.clip);
		Assert.True(ai.driveThroughPits && s.driveThrough.tweenFactor > 0);
		Frames(5.2f);
		Assert.Same(h.calls[3], radio.clip);
		// A bump at the full 30 throws wheelFlew[1] and saves the standings, as a wrong-way
		// disqualification does.
		s.Bump(s.player, s.cars[2], 30);
		Assert.Equal(new[] { false, true, false, false }, h.wheelFlew);
		Assert.Equal(new[] { "1", "2", "3", "4", "5", "0" }, PlayerPrefsX.GetStringArray("raceResult"));
	}

	[Fact]
	public void NothingDamagedAfterTheFinish()
	{
		// After the single lap is completed by Lap, even a bump at 30, which loses a wheel during
		// the race, leaves no damage.
		var s = Race.Start(1).Green();
		s.Lap(s.player);
		var ai = Part<IRDSCarControllerAI>(s.player);
		ai.racePosition = 3;
		s.Bump(s.player, s.cars[1], 30);
		Assert.Equal(0f, Part<damageLogic>(s.player).frontWingDamage);
		Assert.False(s.hud.wheelFlew[1] || ai.driveThroughPits);
	}
}
