/*
 * In the editor, setting turn makes the next Update place LightPole prefabs beside the TrackCenter
 * points under IRDSManager, then remove this component so the placement happens once.
 */
using UnityEngine;

[ExecuteInEditMode]
public class turnTowardTrack : MonoBehaviour {

	public bool turn = false;
		
		
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if(turn==true)
		{	
			turn=false;
			instantiatePoles();
			// DestroyImmediate is used because Destroy is not allowed outside play mode.
			DestroyImmediate(this.GetComponent<turnTowardTrack>());
		}
	}
	
	
	void instantiatePoles()
	{
		
		GameObject tc = GameObject.Find("IRDSManager").transform.Find("TrackCenter").gameObject;
		GameObject prevPole = null;
		// Visits every second child and stops before the last two: with 7 children, j is 0, 2, 4.
		for(int j = 0 ; j < tc.transform.childCount-2 ; j = j + 2)
		{
			if(j>0)
			{
				if(prevPole)
				{
				float dist = Mathf.Abs(Vector3.Distance(prevPole.transform.position,tc.transform.GetChild(j).position));
				// Distance is measured from the last pole, which sits 13 units off its point, not
				// from the previous point.
				if(dist>20)
				{
					GameObject p1 = Instantiate(Resources.Load("LightPole") as GameObject);
					p1.transform.parent = tc.transform.GetChild(j);
					p1.transform.localPosition = Vector3.zero;
					p1.transform.localEulerAngles = new Vector3(-90,180,0);
					// Set while parented, so the offset runs along the point's own x axis;
					// unparenting keeps the world pose.
					p1.transform.localPosition = new Vector3(13,0,0);
					p1.transform.parent = null;
					prevPole = p1;
				}
				}
			}
			else
			{
					GameObject p1 = Instantiate(Resources.Load("LightPole") as GameObject);
					p1.transform.parent = tc.transform.GetChild(j);
					p1.transform.localPosition = Vector3.zero;
					p1.transform.localEulerAngles = new Vector3(-90,180,0);
					p1.transform.localPosition = new Vector3(13,0,0);
					p1.transform.parent = null;
					prevPole = p1;
			}
		}
	}
	
	void turnTowardTrackF(GameObject lpole)
	{
		// Only points nearer than 1000 units count, measured from this object rather than lpole;
		// if none qualify, index stays 0.
		float dist = 1000f;
		int index = 0;
		GameObject trackCenter = GameObject.Find("IRDSManager").transform.Find("TrackCenter").gameObject;
		for(int i = 0 ; i < trackCenter.transform.childCount; i++)
		{
			if(Mathf.Abs(Vector3.Distance( transform.position , trackCenter.transform.GetChild(i).transform.position))<dist)
			{
				index = i;
				dist = Mathf.Abs(Vector3.Distance(transform.position , trackCenter.transform.GetChild(i).transform.position));
			}
		}
		lpole.transform.LookAt(trackCenter.transform.GetChild(index).transform.position);
	}
}
