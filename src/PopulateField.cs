/*
 * Spawns copies of the bush prefab across this object's collider, but only when the graphics
 * setting stored in PlayerPrefs is 0. A 100 by 100 grid of downward rays over the collider's
 * bounds builds a hit map, which is then smoothed four times. Spawning then sweeps the same grid
 * again with randomly offset rays and places one bush for each ray that hits. Because of
 * ExecuteInEditMode it also runs in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PopulateField : MonoBehaviour 
{
	public GameObject bush;
	public bool isReflective;
	public int bushesCount = 10000;
	
	
	
	void Awake(){
		// Halves the inspector count, so 10000 gives 5000. Integer division truncates first, so 7
		// becomes 3.
		bushesCount = Mathf.RoundToInt( bushesCount / 2 ); 
		if(PlayerPrefs.GetInt("graphics") == 0){
			genTurboBushes();
		}
	}
	
	void genTurboBushes(){
		Vector3 rayTestCoordinates = new Vector3(0,100000,0);
		// Rays start at height 100000 and are 200000 long, so they reach any surface down to
		// -100000.
		float rayLength = Mathf.Abs(rayTestCoordinates.y*2);
		Ray ray = new Ray();
		RaycastHit hit;
		ray.direction = -Vector3.up;
		// objectMax holds bounds.min and objectMin holds bounds.max, so both step sizes come out
		// positive and the grid starts at the minimum corner.
		Vector3 objectMax = GetComponent<Collider>().bounds.min;
		Vector3 objectMin = GetComponent<Collider>().bounds.max;
		int pointPerSide = 100;
		int count = bushesCount;
		
		
		// Raycast a squared pattern covering the object to be used to place bushes
		float stepSize = (objectMin.x - objectMax.x) / pointPerSide;
		float stepSizeZ = (objectMin.z - objectMax.z) / pointPerSide;
		float randomBushes = stepSize * 2;

		float[,] testedPoints = new float[pointPerSide, pointPerSide];
		float[,] tempPoints = new float[pointPerSide, pointPerSide];
			
	
		for (int i = 0; i < pointPerSide; i++) 
		{
			for (int j = 0; j < pointPerSide; j++) 
			{
				// A miss stays at 0.5. A hit is 1, or, with 30% chance, a random value below 0.5.
				testedPoints[i, j] = 0.5f;
				rayTestCoordinates.x = objectMax.x + i * stepSize;
				rayTestCoordinates.z = objectMax.z + j * stepSizeZ;
				ray.origin = rayTestCoordinates;
				if(GetComponent<Collider>().Raycast(ray, out hit, rayLength)) { //You hit the surface
					testedPoints[i, j] = 1;
					if(Random.value < 0.3f) { //We also create far bushes for far vegetation
						testedPoints[i, j] = Random.value * 0.5f;
					}
				}
			}
		}
		
	
		// Smooth it out
		for (int i = 0; i < 4; i++){
	    for (int x = 0; x < pointPerSide; x++)
	    {
	        for (int y = 0; y < pointPerSide; y++)
	        {
	        	tempPoints[x, y] = 0;
	            for (int delta_x = -1; delta_x < 2; delta_x++)
	            {
	                for (int delta_y = -1; delta_y < 2; delta_y++)
	                {
	                    // Clamp wraps indices, so cells on one edge are averaged with cells on the
	                    // opposite edge.
	                    tempPoints[x, y] += testedPoints[Clamp(x + delta_x,pointPerSide), Clamp(y + delta_y,pointPerSide)];
	                }
	            }
	            tempPoints[x, y] /= 9;
	        }
	    }
	    
		    for (int x = 0; x < pointPerSide; x++)
			{
			    for (int y = 0; y < pointPerSide; y++)
			    {
			        testedPoints[x, y] = tempPoints[x, y];
			    }
			}
		
		
		}
	
		// Spawn bushes
		while(count > 0){
			for (int i = 0; i < pointPerSide && count > 0; i++) 
			{
				for (int j = 0; j < pointPerSide && count > 0; j++) 
				{
					// The offset runs from one step below to one step above the grid point on each
					// axis.
					rayTestCoordinates.x = objectMax.x + i * stepSize - stepSize + Random.value*randomBushes;
					rayTestCoordinates.z = objectMax.z + j * stepSizeZ - stepSizeZ + Random.value*stepSizeZ*2;
					ray.origin = rayTestCoordinates;
					
					
					if( GetComponent<Collider>().Raycast(ray, out hit, rayLength)){
						float size = Random.value;
						
						// In scenes with build index 13 to 18, bushes sit 0.4 below the hit and
						// are scaled 1 to 1.5. In other scenes they sit 0.4 above, scale 1 to 2
						// and are turned about Y by size*360.
						if(Application.loadedLevel > 12 && Application.loadedLevel < 19) {
							GameObject newBush2 = Instantiate(bush,new Vector3(rayTestCoordinates.x, hit.point.y-0.4f,rayTestCoordinates.z), bush.transform.rotation);
							size *=0.5f;
							newBush2.transform.localScale = new Vector3(size+1,size+1,size+1);
							
							if(isReflective) {
								newBush2.tag = "riflettenti";
								newBush2.layer = 11;
							}
						}
						else {
							GameObject newBush = Instantiate(bush,new Vector3(rayTestCoordinates.x, hit.point.y+0.4f,rayTestCoordinates.z), bush.transform.rotation);
							newBush.transform.localScale = new Vector3(size+1,size+1,size+1);
							newBush.transform.eulerAngles = new Vector3(newBush.transform.eulerAngles.x,size*360,newBush.transform.eulerAngles.z);
							if(isReflective) {
								newBush.tag = "riflettenti";
								newBush.layer = 11;
							}
						}
						
						count--;
					}
				}
			}
		}
	}
	
	 /// <summary>
	 /// Wraps by one size instead of clamping, so -1 with size 100 gives 99 and 100 gives 0. It is
	 /// only valid for v within one size of the range.
	 /// </summary>
	 int Clamp(int v, int size)
    {
        if (v < 0)
        {
            return v + size;
        }
        else if (v >= size)
        {
            return v - size;
        }
        return v;
    }

}
