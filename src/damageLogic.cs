using UnityEngine;

/// <summary>
/// The car's wing damage and the objects the pit logic looks up on it.
/// </summary>
public class damageLogic : MonoBehaviour
{
	// The front-left wheel: leaving the ground marks the car as lifted in the box.
	public GameObject wheelFL;
	// The drive-through penalty notice, played in reverse at the pit exit.
	public TweenScale DriveThroughTS;
	// 0 whole .. 1 broken.
	public float frontWingDamage;
	public float rearWingDamage;

	// The pit stop fits new wings.
	public void AdjustWings()
	{
		frontWingDamage = 0f;
		rearWingDamage = 0f;
	}
}
