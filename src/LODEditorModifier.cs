using UnityEngine;

[ExecuteInEditMode]
public class LODEditorModifier : MonoBehaviour {

	public float transHeight = 0;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Reapplied every frame while transHeight is positive; needs at least two LOD levels.
		if (transHeight > 0) {
			LODGroup group = this.GetComponent<LODGroup>();
			LOD[] lods = group.GetLODs();
			lods[1].fadeTransitionWidth = 0.98f;
			group.SetLODs(lods);
		}
	}
}
