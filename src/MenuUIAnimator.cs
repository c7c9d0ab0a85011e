using UnityEngine;

/// <summary>
/// The main menu: it holds the player's choices that the race, the HUD and the results read.
/// </summary>
public class MenuUIAnimator : MonoBehaviour
{
	// 0 championship, 3 time attack, the others are single-race modes.
	public static int raceMode;
	// Index into the tracks in levelCorr order (melbourne .. dubai).
	public static int trackNumber;
	// One leaderboard ID per track, in levelCorr order.
	public static string[] leaderboardsSt = new string[]
	{
		"lb_melbourne", "lb_shangai", "lb_sakhir", "lb_barcellona", "lb_monaco",
		"lb_montreal", "lb_a1ring", "lb_silverstone", "lb_hockenheim", "lb_hungaroring",
		"lb_spa", "lb_monza", "lb_suzuka", "lb_interlagos", "lb_dubai"
	};
	// The scene the loading scene opens next.
	public static string sceneToLoad;
}
