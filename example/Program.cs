using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using IRDS.UI;
using UnityEngine.SceneManagement;

// The start: plays the engine's part. It sets the menu's choices, builds the race scene, runs the countdown and a
// three-lap race by moving the cars through the track's triggers and setting their telemetry, with one bump of the
// player into the car ahead and the drive-through it earns served through the pit lane. As the racing plug-in would,
// it shows the gaps to the cars around at sector one and detects DRS before the DRS zone. It prints the HUD's labels
// as the game's scripts change them, then the standings the game saved and the scene it loaded.
public static class Program
{
	public static void Main()
	{
		UnityEngine.Random.InitState(7);
		PlayerPrefs.DeleteAll();
		MenuUIAnimator.raceMode = 1;
		MenuUIAnimator.trackNumber = 7;
		preRacepreQuali.isRace = true;
		PlayerPrefs.SetInt("Laps", 3);
		PlayerPrefs.SetString("tire", "TireSoft");
		PlayerPrefs.SetInt("actualControl", 1);
		RaceScene scene = RaceScene.Build();
		var hud = scene.hud;
		var icca = scene.player.GetComponent<IRDSCarControllerAI>();
		var watched = new Dictionary<string, Func<string>>
		{
			{ "lap", () => hud.playerLap.text }, { "position", () => hud.playerPosition.text }, { "last lap", () => hud.lastLap.text }, { "best lap", () => hud.bestLapF.text },
			{ "radar front wing", () => hud.fWing.color.ToString() }, { "team radio", () => hud.GetComponent<AudioSource>()?.clip?.name },
			{ "drive-through", () => icca.driveThroughPits ? "given" : scene.driveThrough.direction == AnimationOrTween.Direction.Reverse ? "served" : "" },
			{ "gap ahead", () => string.Join(" ", hud.posBefore.text, hud.nameBefore.text, hud.gapBefore.text).Trim() },
			{ "gap behind", () => string.Join(" ", hud.posAfter.text, hud.nameAfter.text, hud.gapAfter.text).Trim() },
			{ "DRS icon", () => hud.drsIcon.color.ToString() }
		};
		var shown = new Dictionary<string, string>();
		var sand = new PhysicMaterial("sandGrass");
		var asphalt = new PhysicMaterial("asphalt");
		float[] lapTime = { 60, 59.5f, 61, 63, 64, 66 };
		float[] progress = Enumerable.Repeat(-0.01f, scene.cars.Count).ToArray();
		var marks = new (float at, BoxCollider trigger)[] { (0.1f, scene.sectorOne), (0.3f, scene.drsZone), (0.5f, scene.lapHalf), (1f, scene.lapLine) };
		var pitLane = new (float at, BoxCollider trigger)[] { (0.6f, scene.pitEntrance), (0.7f, scene.pitExit) };
		Vector3[] park = scene.cars.Select(c => c.transform.position).ToArray();
		const float frame = 0.25f;
		bool lightsOut = false, bumped = false;
		float nextGauges = 10f;

		bool Crossed(float before, float now, float at) => Math.Floor(before - at) != Math.Floor(now - at);

		while (SceneManager.GetActiveScene().name != "RaceResults" && Time.time < 600f)
		{
			float playerBefore = progress[0];
			for (int i = 0; i < scene.cars.Count; i++)
			{
				carModifier car = scene.cars[i];
				float before = progress[i];
				if (IRDSStatistics.canRace) progress[i] += frame / lapTime[i];
				car.transform.position = park[i];
				// Each car keeps its own lane across the track, so no two cars touch in a trigger.
				foreach (var mark in i == 0 && icca.driveThroughPits ? marks.Concat(pitLane) : marks)
				{
					if (Crossed(before, progress[i], mark.at)) car.transform.position = mark.trigger.transform.position + new Vector3(2.2f * i - 5.5f, 0, 0);
				}
			}
			int[] order = Enumerable.Range(0, progress.Length).OrderByDescending(i => progress[i]).ToArray();
			for (int rank = 0; rank < order.Length; rank++) scene.cars[order[rank]].GetComponent<IRDSCarControllerAI>().racePosition = rank + 1;
			Drive(scene.player, progress[0], sand, asphalt);
			if (Crossed(playerBefore, progress[0], 0.1f)) scene.ShowGaps(progress, lapTime);
			if (Crossed(playerBefore, progress[0], 0.25f)) scene.DetectDrs(progress, lapTime);
			if (!bumped && progress[0] >= 0.4f)
			{
				bumped = true;
				carModifier ahead = scene.cars[order[Array.IndexOf(order, 0) - 1]];
				Console.WriteLine($"[{Time.time,6:0.0}s] the player bumps into driver {ahead.GetComponent<IRDSCarControllerAI>().driverName} at 20 m/s");
				scene.Bump(scene.player, ahead, 20f, frame);
			}

			EngineLoop.RunFrame(frame);

			if (!lightsOut && IRDSStatistics.canRace)
			{
				lightsOut = true;
				Console.WriteLine($"[{Time.time,6:0.0}s] lights out");
			}
			foreach (var label in watched)
			{
				string text = label.Value();
				if (shown.TryGetValue(label.Key, out string old) ? old != text : !string.IsNullOrEmpty(text))
				{
					shown[label.Key] = text;
					Console.WriteLine($"[{Time.time,6:0.0}s] {label.Key}: {text}");
				}
			}
			if (Time.time >= nextGauges && hud.playerLap.text != "Finish")
			{
				nextGauges += 20f;
				Console.WriteLine($"[{Time.time,6:0.0}s] speed {hud.Speed.text} km/h, gear {hud.gearText.text}, rpm {hud.rpmText.text}, lap time {hud.currentLap.text}");
			}
		}

		Console.WriteLine("Standings saved by the game (driver, fastest lap, laps):");
		string[] order2 = PlayerPrefsX.GetStringArray("raceResult");
		string[] fastest = PlayerPrefsX.GetStringArray("fastestLaps");
		string[] laps = PlayerPrefsX.GetStringArray("lapsCompleted");
		for (int i = 0; i < order2.Length; i++) Console.WriteLine($"  P{i + 1}: driver {order2[i]}  {fastest[i]}  {laps[i]}");
		Console.WriteLine("Loaded scene: " + SceneManager.GetActiveScene().name);
	}

	// The player's telemetry as the car physics would give it: rpm, gear, speed, tyre temperature rising with the
	// distance run, and a stretch of sand and grass late in each lap.
	static void Drive(carModifier car, float progress, PhysicMaterial sand, PhysicMaterial asphalt)
	{
		float t = Time.time;
		var drivetrain = car.GetComponent<IRDSDrivetrain>();
		var input = car.GetComponent<IRDSCarControllInput>();
		input.CarSpeed = IRDSStatistics.canRace ? 55f + 15f * (float)Math.Sin(t / 3f) : 0f;
		input.throttleInput = 1f;
		drivetrain.Rpm = IRDSStatistics.canRace ? 9000f + 3000f * (float)Math.Sin(t) : 3000f;
		drivetrain.gear = IRDSStatistics.canRace ? 2 + (int)(input.CarSpeed / 12f) : 1;
		car.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, input.CarSpeed);
		float lapFraction = progress - (float)Math.Floor(progress);
		foreach (IRDSWheel wheel in car.GetComponentsInChildren<IRDSWheel>())
		{
			wheel.tyreTemp = 0.1f * progress;
			wheel.currentMaterial = lapFraction > 0.7f && lapFraction < 0.75f ? sand : asphalt;
		}
	}
}
