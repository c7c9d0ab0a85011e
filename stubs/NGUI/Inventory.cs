// Stand-in for the NGUI UI plug-in's inventory example: items, item database, equipment, storage and item slots.
using System.Collections.Generic;
using UnityEngine;

public class InvBaseItem
{
	public enum Slot { None, Weapon, Shield, Body, Shoulders, Bracers, Boots, Trinket }

	public Slot slot = Slot.None;
	public int minItemLevel = 1, maxItemLevel = 50;
	public GameObject attachment;
}

public class InvGameItem
{
	public enum Quality { Broken, Worn, Plain, Sturdy, Fine, Superior, Rare, Masterwork, Enchanted, Epic, Legendary, Mythic }

	public int baseItemID;
	public InvBaseItem baseItem;
	public Quality quality = Quality.Plain;
	public int itemLevel = 1;

	public InvGameItem (int id, InvBaseItem bi) { baseItemID = id; baseItem = bi; }
}

public class InvDatabase : MonoBehaviour
{
	public static List<InvDatabase> list = new List<InvDatabase>();

	public List<InvBaseItem> items = new List<InvBaseItem>();

	void OnEnable () { list.RemoveAll(d => d == null); list.Add(this); }

	void OnDisable () { list.Remove(this); }

	// An item's ID is its index in the first database (as EquipRandomItem uses it); later databases' items follow on.
	public static InvBaseItem FindByID (int id)
	{
		foreach (var db in list)
		{
			if (id >= 0 && id < db.items.Count) return db.items[id];
			id -= db.items.Count;
		}
		return null;
	}
}

public class InvEquipment : MonoBehaviour
{
	Dictionary<InvBaseItem.Slot, InvGameItem> mItems = new Dictionary<InvBaseItem.Slot, InvGameItem>();

	public InvGameItem Equip (InvGameItem item) { return item == null ? null : Replace(item.baseItem.slot, item); }

	// Puts item (or nothing) in the slot, shows its model at that slot's attachment points and returns the previous
	// item. An item that does not fit the slot is handed back.
	public InvGameItem Replace (InvBaseItem.Slot slot, InvGameItem item)
	{
		if (slot == InvBaseItem.Slot.None || (item != null && item.baseItem.slot != slot)) return item;
		var prev = GetItem(slot);
		mItems[slot] = item;
		foreach (var ap in GetComponentsInChildren<InvAttachmentPoint>())
			if (ap.slot == slot) ap.Attach(item != null ? item.baseItem.attachment : null);
		return prev;
	}

	public InvGameItem GetItem (InvBaseItem.Slot slot) { return mItems.TryGetValue(slot, out var i) ? i : null; }
}

public class UIItemStorage : MonoBehaviour
{
	public int maxItemCount = 8;

	List<InvGameItem> mItems = new List<InvGameItem>();

	public InvGameItem GetItem (int slot) { return slot >= 0 && slot < mItems.Count ? mItems[slot] : null; }

	// Returns the previous item; a slot outside the storage hands the item back.
	public InvGameItem Replace (int slot, InvGameItem item)
	{
		if (slot < 0 || slot >= maxItemCount) return item;
		while (mItems.Count <= slot) mItems.Add(null);
		var prev = mItems[slot];
		mItems[slot] = item;
		return prev;
	}
}

public abstract class UIItemSlot : MonoBehaviour
{
	// The item carried by the cursor, shared by every slot.
	public static InvGameItem draggedItem;

	protected abstract InvGameItem observedItem { get; }

	protected abstract InvGameItem Replace (InvGameItem item);

	// NGUI events sent with SendMessage: put the carried item down here and carry what comes back
	// (this slot's previous item, or the item itself if it does not fit); with nothing carried, pick this slot's item up.
	protected void OnClick ()
	{
		if (draggedItem != null || observedItem != null) draggedItem = Replace(draggedItem);
	}

	protected void OnDrop (GameObject go) { OnClick(); }
}
