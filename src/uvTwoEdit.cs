/*
 * Edit-mode mesh UV tools driven by Inspector checkboxes: Update polls each bool flag, clears it
 * and runs the matching action once. The actions log or remap channel 0 UVs, restore the UVs
 * captured in Start, or spawn helper objects into deletable for distruttore to remove.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Makes Update run in the editor too, so the flags work without entering Play mode.
/// </summary>
[ExecuteInEditMode]
public class uvTwoEdit : MonoBehaviour {

    private float incremental = new float();
    /// <summary>
    /// Collects the objects spawned by drawTrianglesInfo and AlterMeshUVTwo so Distruggi can
    /// destroy them.
    /// </summary>
    private List<GameObject> deletable = new List<GameObject>();
    public bool distruttore;
    public bool check;
    public bool alterUV;
    public bool alterUVTwo;
    public bool resettingUV;
    public bool drawTInfos;
    public float initialUVValue;
    public float finalUVValue;

    List<Vector2> originalUVs;

    // Use this for initialization
    void Start () {
        // Snapshot of the starting UVs that resetUV writes back.
        originalUVs = new List<Vector2>(GetComponent<MeshFilter>().mesh.uv);
    }
	
	// Update is called once per frame
	void Update () {
        if (distruttore) {
            distruttore = false;
            Distruggi();
        }

        if (check) {
            check = false;
            checkUV();
        }

        if (alterUV) {
            alterUV = false;
            AlterUV();
        }

        if (resettingUV) {
            resetUV();
            resettingUV = false;
        }

        if (drawTInfos) {
            drawTrianglesInfo();
            drawTInfos = false;
        }

        if (alterUVTwo)
        {
            AlterMeshUVTwo();
            alterUVTwo = false;
        }
    }

    void Distruggi() {
        for (int i = 0; i < deletable.Count; i++) {
            DestroyImmediate(deletable[i]);
        }
    }

    void checkUV() {
        Mesh mesh = GetComponent<MeshFilter>().sharedMesh;
        Vector3[] vertices = mesh.vertices;
        Vector2[] uv = mesh.uv;

        for (int j = 0; j < uv.Length; j++) {
            Debug.Log(uv[j].x + " " + uv[j].y);
        }
    }

    void drawTrianglesInfo() {
        Mesh mesh = GetComponent<MeshFilter>().sharedMesh;
        Vector3[] vertices = mesh.vertices;
        Vector2[] uv = mesh.uv;

        // Labels the first 100 vertices with a TextMesh showing the index and UV y, placed at the
        // vertex's world position.
        for (int j = 0; j < 100; j++) {
            GameObject textGO = new GameObject();
            textGO.AddComponent<TextMesh>();
            deletable.Add(textGO);
            TextMesh textMsh = textGO.GetComponent<TextMesh>();
            textMsh.transform.position = transform.TransformPoint(vertices[j]);
            textMsh.text = j.ToString() + ", " + uv[j].y.ToString();
        }
    }

    public void AlterMeshUVTwo()
    {
        List<int> triangles = new List<int>(GetComponent<MeshFilter>().mesh.triangles);

        Vector3[] vertices = GetComponent<MeshFilter>().mesh.vertices;
        Vector3 referenceVertex = vertices[3];

        // Vertices are scanned in blocks of four. When a block's first vertex equals
        // referenceVertex, a small marker is placed there and the reference moves to that block's
        // fourth vertex, following a chain of shared corners.
        for (int vertNum = 3; vertNum < vertices.Length - 4; vertNum += 4)
        {
            for(int j = 4; j < vertices.Length - 4; j += 4)
            {
                if(vertices[j] == referenceVertex)
                {
                    if(j < 1000)
                    {
                        GameObject empty = new GameObject();
                        deletable.Add(empty);
                        empty.transform.position = transform.TransformPoint(vertices[j]);
                        empty.transform.localScale = Vector3.one * 0.1f;
                    }
                    referenceVertex = vertices[j + 3];
                }
            }
        }
    }

    void AlterUV()
    {
        Mesh mesh = GetComponent<MeshFilter>().sharedMesh;
        Vector3[] vertices = mesh.vertices;
        List<Vector2> uv = new List<Vector2>(mesh.uv);

        for(int count = 0; count < uv.Count; count++)
        {
            // Values below 0.5 take initialUVValue and values above take finalUVValue, while
            // exactly 0.5 is kept. The second test sees the new value, so with x 0.2, initial 0.8
            // and final 1, x ends at 1.
            if(uv[count].x < 0.5f)
            {
                uv[count] = new Vector2(initialUVValue, uv[count].y);
            }
            if (uv[count].x > 0.5f)
            {
                uv[count] = new Vector2(finalUVValue, uv[count].y);
            }
        }

        mesh.SetUVs(0, uv);
    }

    void resetUV()
    {
        GetComponent<MeshFilter>().sharedMesh.SetUVs(0, originalUVs);
    }

}
