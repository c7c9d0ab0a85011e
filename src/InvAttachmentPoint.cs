using UnityEngine;

/// <summary>
/// This component should be attached to empty game objects marking equipment attachment points.
/// </summary>

[AddComponentMenu("NGUI/Examples/Item Attachment Point")]
public class InvAttachmentPoint : MonoBehaviour
{
	public InvBaseItem.Slot slot;

	GameObject mPrefab;
	GameObject mChild;

	/// <summary>
	/// Attach the specified prefab to this equipment point.
	/// </summary>

	public GameObject Attach (GameObject prefab)
	{
		// Passing the same prefab again is a no-op that returns the existing child.
		if (mPrefab != prefab)
		{
			mPrefab = prefab;

			if (mChild != null) Destroy(mChild);

			if (mPrefab != null)
			{
				var t = transform;
				mChild = Instantiate<GameObject>(mPrefab, t.position, t.rotation);

				Transform ct = mChild.transform;
				ct.parent = t;
				// Resetting the local transform makes the model follow the mount point's position
				// and rotation at unit scale.
				ct.localPosition = Vector3.zero;
				ct.localRotation = Quaternion.identity;
				ct.localScale = Vector3.one;
			}
		}
		return mChild;
	}
}
