/*
 * Runs as an editor tool driven by two inspector checkboxes. Ticking done turns every object
 * tagged "palazzi" to face this object and randomly stretches it. Ticking cmat gives every mesh
 * renderer whose shared material is named "Tex_2" the dubaiNight material instead.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MakeGameObjectsLookAt : MonoBehaviour {

	public bool done = false;
	public bool cmat = false;
	public Material dubaiNight;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (done) {
			makeObjectLook();
			// Clearing the flag makes each tick run the action once rather than every frame.
			done = false;
		}
		if (cmat) {
			changeMat();
			cmat=false;
		}
	}

	void makeObjectLook () {
		GameObject[] allPal = GameObject.FindGameObjectsWithTag("palazzi");
		for (int i = 0; i < allPal.Length; i++) {
			Transform pal = allPal[i].transform;
			pal.transform.LookAt(this.transform.position);
			if (!pal.name.Contains("04")) {
				// LookAt only supplies the yaw here: pitch is forced to -90, roll to 0, and the
				// yaw is flipped 180 degrees, or turned -90 for names containing "04".
				pal.transform.eulerAngles = new Vector3(-90f,(pal.transform.eulerAngles.y+180f),0f);
			}
			else {
				pal.transform.eulerAngles = new Vector3(-90f,(pal.transform.eulerAngles.y-90f),0f);
			}
			// Each run adds between -0.3 and 3 to the z scale, so repeated runs add up.
			float randomOffset = Random.Range(-0.3f,3f);
			// The -90 pitch turns local z upward, so the offset varies each building's height.
			pal.transform.localScale = new Vector3(pal.transform.localScale.x, pal.transform.localScale.y, pal.transform.localScale.z + randomOffset);
		}
	}
	void changeMat () {
		MeshRenderer[] allR = GameObject.FindObjectsOfType<MeshRenderer>();
		for (int i = 0; i < allR.Length; i++) {
			if (allR[i].sharedMaterial != null && allR[i].sharedMaterial.name == "Tex_2") {
				allR[i].sharedMaterial = dubaiNight;
			}
		}
	}
}
