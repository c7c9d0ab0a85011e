using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in is one static world, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Sets the menu's choices as the menus would, loads and builds the example's race scene and runs its first frame.
static class Race
{
	public static RaceScene Start(int laps = 3, string tire = "TireSoft", bool race = true, int mode = 1, Action prefs = null)
	{
		Fresh();
		SceneManager.LoadScene("Race");
		MenuUIAnimator.raceMode = mode;
		MenuUIAnimator.trackNumber = 0;
		preRacepreQuali.isRace = race;
		PlayerPrefs.SetInt(mode == 0 ? "LapsChamp" : "Laps", laps);
		PlayerPrefs.SetString("tire", tire);
		PlayerPrefs.SetInt("actualControl", 1);
		prefs?.Invoke();
		RaceScene scene = RaceScene.Build();
		EngineLoop.RunFrame(0.1f);
		return scene;
	}

	// A new world: no scene, no saved preferences, no state left in statics by an earlier test.
	public static void Fresh()
	{
		EngineLoop.Reset();
		PlayerPrefs.DeleteAll();
		UnityEngine.Random.InitState(1);
		IRDSStatistics.canRace = false;
		autoBrakeLogic.autoBrakeEnabled = false;
		autoBrakeLogic.isAutoBraking = false;
		AudioListener.volume = 1;
		Input.acceleration = Vector3.zero;
	}

	// Lights out after the 5 s countdown, and the cars cross the start line onto lap 1.
	public static RaceScene Green(this RaceScene s)
	{
		RaceScene.Run(5.2f);
		var park = new Vector3[s.cars.Count];
		for (int i = 0; i < park.Length; i++)
		{
			park[i] = s.cars[i].transform.position;
			s.cars[i].transform.position = s.lapLine.transform.position;
		}
		EngineLoop.RunFrame(0.1f);
		for (int i = 0; i < park.Length; i++) s.cars[i].transform.position = park[i];
		EngineLoop.RunFrame(0.1f);
		return s;
	}

	// Drives a car round a lap of the given length, through SectorOne, the half-lap and the lap line.
	public static void Lap(this RaceScene s, IRDS.UI.carModifier car, float seconds = 60f)
	{
		RaceScene.Run(seconds - 0.6f);
		s.Pass(car, s.sectorOne);
		s.Pass(car, s.lapHalf);
		s.Pass(car, s.lapLine);
	}
}
