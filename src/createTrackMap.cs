using UnityEngine;

/// <summary>
/// The map radar: the camera tagged "mapCam" renders the road's layer into a texture shown by the UI.
/// </summary>
public class createTrackMap : MonoBehaviour
{
	public UITexture texture;
	public GameObject roadTrack;

	void Start()
	{
		Camera mapCam = GameObject.FindWithTag("mapCam").GetComponent<Camera>();
		RenderTexture map = new RenderTexture(256, 256, 16);
		mapCam.targetTexture = map;
		mapCam.cullingMask = 1 << roadTrack.layer;
		texture.mainTexture = map;
	}
}
