// Stand-in for the SimpleIKSolver script that bends the driver's arms to the wheel: the solving is rendering work, so only the IsActive flag is kept.
using UnityEngine;

public class SimpleIKSolver : MonoBehaviour
{
	public bool IsActive = true;
}
