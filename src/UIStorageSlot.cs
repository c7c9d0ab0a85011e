using UnityEngine;

/// <summary>
/// Example script showing how inventory slots are set up. Part of the drag & drop inventory example.
/// </summary>

[AddComponentMenu("NGUI/Examples/UI Storage Slot")]
public class UIStorageSlot : UIItemSlot
{
	public UIItemStorage storage;
	public int slot = 0;

	/// <summary>
	/// Without storage the slot appears empty.
	/// </summary>
	protected override InvGameItem observedItem { get { return (storage != null) ? storage.GetItem(slot) : null; } }

	protected override InvGameItem Replace (InvGameItem item)
	{
		// Without storage the offered item is handed back unchanged.
		return (storage != null) ? storage.Replace(slot, item) : item;
	}
}
