/*
 * Clicking picks a random item from the first InvDatabase list, rolls its quality and level, and
 * equips it.
 */
using UnityEngine;

/// <summary>
/// Example script showing how to equip a random item.
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Random Item")]
public class EquipRandomItem : MonoBehaviour
{
	public InvEquipment equipment;

	void OnClick ()
	{
		if (equipment == null) return;
		var items = InvDatabase.list[0].items;
		// An empty list is skipped because Random.Range(0, 0) returns 0, which would be an invalid
		// index.
		if (items.Count == 0) return;

		var maxQuality = 12;
		var index = Random.Range(0, items.Count);
		var bi = items[index];
		var gi = new InvGameItem(index, bi);
		gi.quality = (InvGameItem.Quality)Random.Range(0, maxQuality);
		gi.itemLevel = NGUITools.RandomRange(bi.minItemLevel, bi.maxItemLevel);

		equipment.Equip(gi);
	}
}
