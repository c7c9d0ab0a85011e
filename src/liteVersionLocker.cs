/*
 * While a static flag is set, keeps the listed widgets dimmed and unclickable and hides the
 * leaderboard button. Awake sets the flag, and UnlockTheGame clears it and restores full alpha and
 * colliders.
 */
using UnityEngine; 

public class liteVersionLocker: MonoBehaviour {

	public GameObject[] lockedInHere;
	public GameObject leaderboardButton;
	public GameObject unlockButton;
	private static bool IS_LITE = true;
	
	void Awake(){
		IS_LITE = true;
	}
	
	void Start(){

	}
	
	public void UnlockTheGame(){
		Debug.Log("GOTCALLED");
		unlockButton.SetActive(false);
		IS_LITE = false;
		leaderboardButton.SetActive(true);
		for (int i = 0; i < lockedInHere.Length; i++){
 			lockedInHere[i].GetComponent<UIWidget>().alpha = 1;
 			lockedInHere[i].GetComponent<BoxCollider>().enabled = true;
		}
	}
	
	void Update() {
		Debug.Log(IS_LITE);
		// Runs every frame, so the locked look keeps being reapplied until the flag is cleared.
		if(IS_LITE){
			for (int i = 0; i < lockedInHere.Length; i++){
				leaderboardButton.SetActive(false);
	 			lockedInHere[i].GetComponent<UIWidget>().alpha = 0.6f;
  		 		lockedInHere[i].GetComponent<BoxCollider>().enabled = false;  				
  			}
  		}
	}
}
