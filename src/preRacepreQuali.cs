using UnityEngine;

/// <summary>
/// The pre-race screen: isRace is false while the session is qualifying.
/// </summary>
public class preRacepreQuali : MonoBehaviour
{
	public static bool isRace;
}
