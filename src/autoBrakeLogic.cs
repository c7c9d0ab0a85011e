using UnityEngine;

/// <summary>
/// The auto-brake assist: the player's setting, and whether it is braking in a zone now.
/// </summary>
public class autoBrakeLogic : MonoBehaviour
{
	public static bool autoBrakeEnabled;
	public static bool isAutoBraking;
}
