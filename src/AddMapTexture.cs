/*
 * In edit mode as well as play mode, each time the flag is switched on, builds a minimap under UI
 * Root/inRaceUI: a UITexture named mapRadar with a centred marker sprite, plus a MapHandler object
 * whose createTrackMap is given that texture and the Asphalt object.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AddMapTexture : MonoBehaviour {

	/// <summary>
	/// Update clears this after a build, so each switch-on adds another full set of objects.
	/// </summary>
	public bool addMaptexture = false;
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (addMaptexture) {
			GameObject newgo=new GameObject();
			// If UI Root or inRaceUI is missing, this throws before the flag is cleared, so the
			// build is retried every frame.
			newgo.transform.parent=GameObject.Find("UI Root").transform.Find("inRaceUI").transform;
			newgo.transform.localPosition=new Vector3(-165,330,0);
			newgo.transform.localEulerAngles=Vector3.zero;
			newgo.transform.localScale=Vector3.one;

			UITexture newUI=newgo.AddComponent<UITexture>();
			// Offsets -110 and -20 from LastLapBg's left edge give a 90-unit-wide texture.
			newUI.leftAnchor.Set(newgo.transform.parent.Find("LastLapBg").transform,0,-110);
			newUI.rightAnchor.Set(newgo.transform.parent.Find("LastLapBg").transform,0,-20);
			newUI.bottomAnchor.Set(newgo.transform.parent.Find("LastLapBg").transform,0,0);
			newUI.topAnchor.Set(newgo.transform.parent.Find("LapBg").transform,1,0);
			newgo.name="mapRadar";

			GameObject carMapPoint=new GameObject();
			carMapPoint.transform.parent=newgo.transform;
			carMapPoint.transform.localPosition=new Vector3(0,-45,0);
			carMapPoint.transform.localEulerAngles=Vector3.zero;
			carMapPoint.transform.localScale=Vector3.one;
			carMapPoint.AddComponent<UISprite>();
			carMapPoint.GetComponent<UISprite>().color=new Color(0.3294118f, 1f, 0.2352941f, 1f);
			carMapPoint.GetComponent<UISprite>().depth=30;
			// Anchoring all sides at the parent's centre with ±5 makes a 10×10 marker.
			carMapPoint.GetComponent<UISprite>().leftAnchor.Set(newgo.transform,0.5f,-5);
			carMapPoint.GetComponent<UISprite>().rightAnchor.Set(newgo.transform,0.5f,5);
			carMapPoint.GetComponent<UISprite>().bottomAnchor.Set(newgo.transform,0.5f,-5);
			carMapPoint.GetComponent<UISprite>().topAnchor.Set(newgo.transform,0.5f,5);
			carMapPoint.name="carMapPoint";

			GameObject newgoMaphandler=new GameObject();
			newgoMaphandler.AddComponent<createTrackMap>();
			newgoMaphandler.GetComponent<createTrackMap>().texture=newgo.GetComponent<UITexture>();
			addMaptexture=false;
			newgoMaphandler.name="MapHandler";
			newgoMaphandler.GetComponent<createTrackMap>().roadTrack=GameObject.Find("Asphalt");
		}
	}
}
