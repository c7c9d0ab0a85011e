// Stand-in for the AdMob ads plug-in: records the interstitial unit and shows (logs) a loaded interstitial once.
using UnityEngine;
using SA.Common.Pattern;

public class AndroidAdMobController : MonoBehaviour
{
	public string unitId;
	public string interstitialUnitId;
	public bool interstitialReady;

	public void Init(string unitId) { this.unitId = unitId; }

	public void SetInterstisialsUnitID(string unitId) { interstitialUnitId = unitId; }

	public void LoadInterstitialAd() { interstitialReady = true; }

	public void ShowInterstitialAd()
	{
		if (!interstitialReady)
			return;
		Debug.Log("Interstitial ad shown: " + interstitialUnitId);
		interstitialReady = false;
	}
}

public static class AndroidAdMob
{
	public static AndroidAdMobController Client { get { return Singleton<AndroidAdMobController>.Instance; } }
}
