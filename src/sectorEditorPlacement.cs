/*
 * Runs in the editor to snap the object it sits on onto a waypoint under IRDSManager's TrackCenter
 * child, and then removes itself. Each inspector flag picks a waypoint, copies its position and a
 * yaw-adjusted rotation, and calls DestroyImmediate on this component. The two DRS flags also
 * spawn a marker prefab from Resources under the 3DTRACK object. The dist field carries the
 * running best distance for the nearest-waypoint search.
 */
using UnityEngine;

[ExecuteInEditMode]
public class sectorEditorPlacement : MonoBehaviour
{
public bool setAndOrient;
public bool setOnStart;
public bool setAndOrientDRSDeploy;
public bool setAndOrientDRSDetect;
	public Transform closerWayPoint;
	GameObject trackCenter;
	/// <summary>
	/// Upper bound for the nearest-waypoint search. Each closer waypoint lowers it to that
	/// distance, so waypoints at 40 and 25, in either order, leave 25.
	/// </summary>
	public float dist = 1000;

    void Start()
    {

		
    }

    /// <summary>
    /// Because of ExecuteInEditMode, this runs in the editor as the scene updates, so ticking a
    /// flag in the inspector triggers the placement.
    /// </summary>
    void Update()
    {
			
			Debug.Log("CAZZI");

			if(setAndOrient){
				Debug.Log("Passo" + dist);

				trackCenter = GameObject.Find ("IRDSManager").transform.Find("TrackCenter").gameObject;
				// Only waypoints strictly closer than dist replace closerWayPoint, so when none is
				// in range the field keeps its previous value.
				for (int j = 0; j < trackCenter.transform.childCount; j++) {
						if (Mathf.Abs(Vector3.Distance (trackCenter.transform.GetChild (j).transform.position, transform.position)) < dist) {
						closerWayPoint = trackCenter.transform.GetChild (j);		
						dist = Mathf.Abs(Vector3.Distance (trackCenter.transform.GetChild (j).transform.position, transform.position));				
						Debug.Log ("PASSO" + dist);
					
				}
		}
				transform.position = closerWayPoint.transform.position;
				transform.rotation = closerWayPoint.transform.rotation;
				// This overwrites the rotation just copied: the final yaw is the waypoint's plus
				// 90, so a waypoint yaw of 30 gives 120.
				transform.eulerAngles = new Vector3(closerWayPoint.eulerAngles.x,closerWayPoint.eulerAngles.y + 90,closerWayPoint.eulerAngles.z);
				
				// DestroyImmediate is used because Destroy is not allowed in edit mode, and
				// removing the component stops later updates from snapping the object again.
				DestroyImmediate(GetComponent<sectorEditorPlacement>());
	
			}
			
			if(setOnStart){
				Debug.Log("Passo" + dist);

				trackCenter = GameObject.Find ("IRDSManager").transform.Find("TrackCenter").gameObject;
				// Takes the first waypoint child without any distance search.
				closerWayPoint = trackCenter.transform.GetChild (0);		
			
				transform.position = closerWayPoint.transform.position;
				transform.rotation = closerWayPoint.transform.rotation;
				transform.eulerAngles = new Vector3(closerWayPoint.eulerAngles.x,closerWayPoint.eulerAngles.y + 90,closerWayPoint.eulerAngles.z);
				
				DestroyImmediate(GetComponent<sectorEditorPlacement>());
	
			}		
			
			if(setAndOrientDRSDeploy){
				GameObject parentTemp;
				// A parent is required. The object is detached so the scale below applies in world
				// units, and reattaching it keeps that world transform.
				parentTemp = transform.parent.gameObject;
				transform.parent = null;
				trackCenter = GameObject.Find ("IRDSManager").transform.Find("TrackCenter").gameObject;
				for (int j = 0; j < trackCenter.transform.childCount; j++) {
						if (Mathf.Abs(Vector3.Distance (trackCenter.transform.GetChild (j).transform.position, transform.position)) < dist) {
						closerWayPoint = trackCenter.transform.GetChild (j);		
						dist = Mathf.Abs(Vector3.Distance (trackCenter.transform.GetChild (j).transform.position, transform.position));				
						Debug.Log ("PASSO" + dist);
					
				}
		}
				transform.position = closerWayPoint.transform.position;
				transform.rotation = closerWayPoint.transform.rotation;
				transform.eulerAngles = new Vector3(closerWayPoint.eulerAngles.x,closerWayPoint.eulerAngles.y + 90,closerWayPoint.eulerAngles.z);
				transform.localScale = new Vector3(2f,18f,30f);
				transform.parent = parentTemp.transform;
				
				GameObject sectorStart;
				// Loads AlaDeploy from a Resources folder and parents the copy to 3DTRACK. Its yaw
				// is the waypoint's plus 180.
				sectorStart = Instantiate((GameObject)Resources.Load("AlaDeploy"), GameObject.Find("3DTRACK").transform);
				sectorStart.transform.position = closerWayPoint.transform.position;
				sectorStart.transform.eulerAngles = new Vector3(closerWayPoint.eulerAngles.x,closerWayPoint.eulerAngles.y + 180,closerWayPoint.eulerAngles.z);
				
				
				DestroyImmediate(GetComponent<sectorEditorPlacement>());
	
			}
			
			if(setAndOrientDRSDetect){
			
				trackCenter = GameObject.Find ("IRDSManager").transform.Find("TrackCenter").gameObject;
				for (int j = 0; j < trackCenter.transform.childCount; j++) {
						if (Mathf.Abs(Vector3.Distance (trackCenter.transform.GetChild (j).transform.position, transform.position)) < dist) {
						closerWayPoint = trackCenter.transform.GetChild (j);		
						dist = Mathf.Abs(Vector3.Distance (trackCenter.transform.GetChild (j).transform.position, transform.position));				
						Debug.Log ("PASSO" + dist);
					
				}
		}
				transform.position = closerWayPoint.transform.position;
				transform.rotation = closerWayPoint.transform.rotation;
				// Unlike the other branches, the waypoint's yaw is kept unchanged here.
				transform.eulerAngles = new Vector3(closerWayPoint.eulerAngles.x,closerWayPoint.eulerAngles.y,closerWayPoint.eulerAngles.z);
				

				GameObject sectorStart;
				// The same spawn as the deploy branch, using the AlaDetection prefab.
				sectorStart = Instantiate((GameObject)Resources.Load("AlaDetection"), GameObject.Find("3DTRACK").transform);
				sectorStart.transform.position = closerWayPoint.transform.position;
				sectorStart.transform.eulerAngles = new Vector3(closerWayPoint.eulerAngles.x,closerWayPoint.eulerAngles.y + 180,closerWayPoint.eulerAngles.z);
				
				
				DestroyImmediate(GetComponent<sectorEditorPlacement>());
	
			}
    }
}
