// Stand-in for the IRDS racing plug-in's race AI and statistics: lap timing from Time.time, positions set by the host.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class IRDSCarControllerAI : MonoBehaviour
{
	public string driverName;
	public bool driveThroughPits;
	public float LOOKAHEAD_FACTOR;
	public float fastestLapTime;
	public event Action<bool> onWrongWay;
	// The race begins on lap 0, behind the line: crossing it starts lap 1 and the timing.
	int lap, position;
	bool wrong;
	float lapStartTime, lastLapTime;

	public bool wrongWay
	{
		get { return wrong; }
		set { if (wrong == value) return; wrong = value; if (onWrongWay != null) onWrongWay(value); }
	}

	public int racePosition
	{
		get { return position; }
		set
		{
			if (position == value) return;
			position = value;
			IRDSStatistics s = IRDSMonobehaviorSingleton<IRDSStatistics>.Instance;
			if (s != null) s.OnPositionChanged(this);
		}
	}

	public int GetLap() { return lap; }

	// A higher lap ends the running one (timed from lap 1 on); a lower or equal lap only sets the number.
	public void SetLap(int l)
	{
		if (l > lap)
		{
			if (lap >= 1)
			{
				lastLapTime = Time.time - lapStartTime;
				if (fastestLapTime == 0 || lastLapTime < fastestLapTime) fastestLapTime = lastLapTime;
			}
			lapStartTime = Time.time;
		}
		lap = l;
	}

	public void SetStartTime(float t) { lapStartTime = t; }
	public float GetFastestLapTime() { return fastestLapTime; }
	public string GetFastestLapTimeString() { return TimeString(fastestLapTime); }
	public float GetEllapsedTime() { return lastLapTime; }
	public string GetEllapsedTimeString() { return TimeString(lastLapTime); }
	public string GetCurrentLapTimeString() { return TimeString(Time.time - lapStartTime); }
	public bool GetEndRace() { return lap > IRDSStatistics.totalLaps; }
	// The car's controls follow the settings in the plug-in's car physics, which is not rebuilt.
	public void SetPlayerSettings(IRDSPlayerSettings s) { }

	// mm:ss:cc (minutes, seconds, hundredths)
	static string TimeString(float t)
	{
		int c = (int)Math.Floor(Math.Max(0, t) * 100.0 + 1e-4);
		return string.Format("{0:00}:{1:00}:{2:00}", c / 6000, c / 100 % 60, c % 100);
	}
}

public class IRDSStatistics : MonoBehaviour
{
	public static bool canRace;
	public static int totalLaps;
	static IRDSCarControllerAI currentCar;
	public event Action onCurrentCarChanged;
	// Declared for the HUD; the stand-in has no lap detection of its own, so it never raises this.
#pragma warning disable CS0067
	public event Action<int> onCurrentCarLapCompleted;
#pragma warning restore CS0067
	public event Action<int> onCurrentCarPositionChange;
	readonly List<IRDSCarControllerAI> drivers = new List<IRDSCarControllerAI>();

	public static IRDSCarControllerAI CurrentCar
	{
		get { return currentCar; }
		set
		{
			if (currentCar == value) return;
			currentCar = value;
			IRDSStatistics s = IRDSMonobehaviorSingleton<IRDSStatistics>.Instance;
			if (s != null && s.onCurrentCarChanged != null) s.onCurrentCarChanged();
		}
	}

	public static void SetCanRace(bool can) { canRace = can; }

	// Always the same list, refilled with the scene's drivers in racePosition order (stable).
	public List<IRDSCarControllerAI> GetAllDriversList()
	{
		List<IRDSCarControllerAI> sorted = FindObjectsOfType<IRDSCarControllerAI>().OrderBy(d => d.racePosition).ToList();
		drivers.Clear();
		drivers.AddRange(sorted);
		return drivers;
	}

	internal void OnPositionChanged(IRDSCarControllerAI car)
	{
		GetAllDriversList();
		if (car == currentCar && onCurrentCarPositionChange != null) onCurrentCarPositionChange(car.racePosition);
	}
}

// Instance is the scene's T, found once and kept while it lives; null when the scene has none.
public static class IRDSMonobehaviorSingleton<T> where T : MonoBehaviour
{
	static T instance;
	public static T Instance
	{
		get
		{
			if ((UnityEngine.Object)instance == null) instance = UnityEngine.Object.FindObjectOfType<T>();
			return instance;
		}
	}
}

public class IRDSManager : MonoBehaviour { }

public class IRDSLevelLoadVariables : MonoBehaviour
{
	public IRDSPlayerSettings[] otherPlayers = { new IRDSPlayerSettings() };
}

[Serializable]
public class IRDSPlayerSettings
{
	public IRDSControlAssignments controlAsigments = new IRDSControlAssignments();
}

[Serializable]
public class IRDSControlAssignments
{
	public int mobileControlSelected;
}
