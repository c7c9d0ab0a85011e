/*
 * Turns a gauge needle by dividing a current value by its total and using that fraction to pick an
 * angle between two limits. That angle is written into one local Euler axis of a Transform, and
 * the other two axes are left as they were. The private overload chooses the axis from Axis, and
 * the public static overload always writes Z.
 */
using UnityEngine;

namespace IRDS.UI
{
	public class IRDSUIUtility{

		/// <summary>
		/// yAxis is pinned to 0, so an Axis field that was never assigned selects the Y axis.
		/// </summary>
		public enum Axis
		{
			yAxis=0,
			xAxis,
			zAxis
		}


		// Function that performs the rotation of the needle 
		void UpdateRotation(Transform objectoToRotate, float mainCurrent, float mainTotal, float stopangle, float topAngle, Axis axis)
		{
			if(objectoToRotate==null)
				return;

			// Mathf.Lerp clamps this fraction to 0..1, so values above mainTotal stop at topAngle.
			// For example, 50 of 100 between stopangle 0 and topAngle 270 gives 135.
			float temp = mainCurrent/mainTotal;
			float degree = Mathf.Lerp(stopangle,topAngle,temp);

			switch(axis)
			{
			case Axis.xAxis:
				objectoToRotate.transform.localEulerAngles= new Vector3(degree,objectoToRotate.transform.localEulerAngles.y,
			          objectoToRotate.transform.localEulerAngles.z);
				break;
			case Axis.yAxis:
				objectoToRotate.transform.localEulerAngles= new Vector3(objectoToRotate.transform.localEulerAngles.x,degree,
				                                                        objectoToRotate.transform.localEulerAngles.z);
				break;
			case Axis.zAxis:
				objectoToRotate.transform.localEulerAngles= new Vector3(objectoToRotate.transform.localEulerAngles.x,objectoToRotate.transform.localEulerAngles.y,
				                                                        degree);
				break;
			default:
				break;
			}
	

		}

		// Function that performs the rotation of the needle 
		public static void UpdateRotation(Transform objectoToRotate, float mainCurrent, float mainTotal, float stopangle, float topAngle)
		{
			if(objectoToRotate==null)
				return;
			
			float temp = mainCurrent/mainTotal;
			float degree = Mathf.Lerp(stopangle,topAngle,temp);

			// Only Z receives the angle, so callers needing another axis must use the overload
			// that takes Axis.
			objectoToRotate.transform.localEulerAngles= new Vector3(objectoToRotate.transform.localEulerAngles.x,objectoToRotate.transform.localEulerAngles.y,
				                                                      		   degree);
			
			
		}


	}
}
