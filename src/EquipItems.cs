/*
 * Rolls random items for each ID in itemIDs at startup, equips them on an InvEquipment (added if
 * absent), then removes itself so it runs only once.
 */
using UnityEngine;

/// <summary>
/// Equipment script is good for testing out equipment generation.
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Items")]
public class EquipItems : MonoBehaviour
{
	public int[] itemIDs;

	void Start ()
	{
		if (itemIDs != null && itemIDs.Length > 0)
		{
			var eq = GetComponent<InvEquipment>();
			if (eq == null) eq = gameObject.AddComponent<InvEquipment>();

			var maxQuality = 12;

			for (int i = 0, imax = itemIDs.Length; i < imax; ++i)
			{
				var iid = itemIDs[i];
				var bi = InvDatabase.FindByID(iid);

				if (bi != null)
				{
					var gi = new InvGameItem(iid, bi);
					// Integer Random.Range excludes its upper bound, so quality falls in 0 to 11.
					gi.quality = (InvGameItem.Quality)Random.Range(0, maxQuality);
					gi.itemLevel = NGUITools.RandomRange(bi.minItemLevel, bi.maxItemLevel);
					eq.Equip(gi);
				}
				else Debug.LogWarning("Can't resolve the item ID of " + iid);
			}
		}
		Destroy(this);
	}
}
