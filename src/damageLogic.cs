using UnityEngine;
using IRDS.UI;

/// <summary>
/// The player car's damage from hits: the wings, a lost wheel and the drive-through for hitting a
/// car ahead, with the objects the pit logic looks up on it.
/// </summary>
public class damageLogic : MonoBehaviour
{
	// The front-left wheel: leaving the ground marks the car as lifted in the box.
	public GameObject wheelFL;
	// The drive-through penalty notice, played in reverse at the pit exit.
	public TweenScale DriveThroughTS;
	// 0 whole .. 1 broken; each hit adds its relative speed over breakSpeed.
	public float frontWingDamage;
	public float rearWingDamage;
	// A hit at this relative speed breaks a wing and knocks off the nearest wheel; half of it, into a
	// car ahead in the race, gives a drive-through.
	public float breakSpeed;

	// The pit stop fits new wings.
	public void AdjustWings()
	{
		frontWingDamage = 0f;
		rearWingDamage = 0f;
	}

	// The engine sends collisions to disabled scripts too; the HUD disables this one at the finish.
	void OnCollisionEnter(Collision collision)
	{
		if (!enabled || !GetComponent<carModifier>().playercar)
			return;
		odometerHandler oH = GameObject.Find("UI Root").transform.Find("inRaceUI").GetComponent<odometerHandler>();
		float speed = collision.relativeVelocity.magnitude;
		Vector3 hit = transform.InverseTransformPoint(collision.contacts[0].point);
		if (hit.z > 0)
			frontWingDamage = Mathf.Clamp01(frontWingDamage + speed / breakSpeed);
		else
			rearWingDamage = Mathf.Clamp01(rearWingDamage + speed / breakSpeed);
		if ((frontWingDamage > 0.5f || rearWingDamage > 0.5f) && !oH.alreadySaid[1])
			oH.teamRadioBox(1);
		// The HUD's order: 0 FR, 1 FL, 2 RR, 3 RL.
		if (speed >= breakSpeed)
			oH.wheelFlew[(hit.z > 0 ? 0 : 2) + (hit.x > 0 ? 0 : 1)] = true;
		IRDSCarControllerAI me = GetComponent<IRDSCarControllerAI>();
		IRDSCarControllerAI other = collision.gameObject.GetComponent<IRDSCarControllerAI>();
		if (other != null && other.racePosition < me.racePosition && speed >= breakSpeed / 2f && !me.driveThroughPits)
		{
			me.driveThroughPits = true;
			DriveThroughTS.PlayForward();
			oH.teamRadioBox(3);
		}
	}
}
