// Stand-in for the IRDS racing plug-in's car physics: drivetrain, wheels, input and aero as plain state that the host sets.
using UnityEngine;

public class IRDSDrivetrain : MonoBehaviour
{
	public float Rpm;
	public int gear = 1; // 0 = reverse, 1 = neutral, 2.. forward gears
	public float shiftDownRpmPercent, throttle, throttleInput, turboAirPresure;
}

public class IRDSWheel : MonoBehaviour
{
	public float tyreTemp, grip, maxGrip, brakeFrictionTorque, suspensionTravel, brake;
	public bool isPoweredWheel;
	public bool onGround = true;
	public PhysicMaterial currentMaterial; // ground under the wheel; null when none
	public float GetTyreTemp() { return tyreTemp; }
	public void SetGrip(float g) { maxGrip = g; }
	public bool GetOnGround() { return onGround; }
}

public class IRDSCarControllInput : MonoBehaviour
{
	public float CarSpeed; // m/s
	public float throttleInput, brake, steerHelpFactor, ABSSlip, escFactor, TCLSlip;
	public bool goPits;
	public float GetThrottleInput() { return throttleInput; }
	public void setBrakeInput(float b) { brake = b; }
	public void SetGoPits(bool go) { goPits = go; }
	public void SetSteerHelpFactor(float f) { steerHelpFactor = f; }
}

public class IRDSAerodynamicResistance : MonoBehaviour
{
	public Vector3 coefficients;
}

public class IRDSWing : MonoBehaviour
{
	public float liftCoefficient;
}
