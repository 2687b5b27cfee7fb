using UnityEngine;

/// <summary>
/// Picks up a collectible into the actor's Inventory (one item at most), holding it at the
/// interaction attachment node, and drops it again at the actor's feet.
/// </summary>
public class CollectibleBehavior : InteractiveBehavior
{
	private Inventory m_inventory;

	protected override void Awake()
	{
		base.Awake();
		m_inventory = GetComponent<Inventory>();
	}

	public bool InventoryIsFull
	{
		get { return m_inventory != null && m_inventory.HasItem; }
	}

	public override bool Begin(GameObject obj, InteractionTrigger trigger)
	{
		if (!base.Begin(obj, trigger))
			return false;
		if (!InventoryIsFull)
			AttachItem(obj);
		End();
		EndInteraction();
		return true;
	}

	public void AttachItem(GameObject item)
	{
		if (m_inventory == null)
			return;

		m_inventory.AddItem(item);
		AttachmentNodes nodes = GetComponent<AttachmentNodes>();
		Transform holder = (nodes != null && nodes.NodeCount > (int)AttachmentNode.Interaction) ? nodes.GetNode(AttachmentNode.Interaction) : transform;
		item.transform.parent = holder;
		item.transform.localPosition = Vector3.zero;
	}

	public void DropItem()
	{
		if (m_inventory == null || !m_inventory.HasItem)
			return;

		GameObject item = m_inventory.GetItem();
		m_inventory.RemoveItem(false);
		item.transform.parent = null;
		item.transform.position = transform.position;
	}
}
