/*
 * Adds, removes or drops an item on the girl player according to m_invModType. The girl is looked
 * up once in Init. DoWork uses her CollectibleBehavior to add and drop items and her Inventory
 * component to remove one. The action completes only when the chosen change can be applied.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Change Inventory task.
/// </summary>
public class CES2ActionTaskChangeInventory : CESActionTask
{
	public InventoryModificationType	m_invModType;
	public GameObject					m_inventoryItem;

	private GameObject					m_theGirl;
	
	public override ActionTaskType GetTaskType()
	{
		return ActionTaskType.ChangeInventory;
	}
	
	public override string GetTaskIconPath()
	{
		return "Assets/Gizmos/CES/ces_action_inv.png";
	}
	
	public static string GetCategorizedType()
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.Gameplay) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.ChangeInventory);
	}
	
	public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
	{
		m_inventoryItem = theObject.ValidateCESMapping("m_inventoryItem", m_inventoryItem);
		if (m_inventoryItem)
			referenceList.Add(new CESReferenceObject(m_inventoryItem, CESObjectType.Action));
	}
	
	public override void Init(CES2Action parent)
	{
		base.Init(parent);
		
		m_theGirl = PlayerManager.GetPlayer(ActorType.Girl);
	}
	
	public override void DoWork()
	{
		// Precondition: Init must have found the girl player, because m_theGirl is used here
		// before any check.
		CollectibleBehavior girlInventory = m_theGirl.GetComponent<CollectibleBehavior>();
		
		switch(m_invModType)
		{
		case InventoryModificationType.Add:
			// Adding needs an assigned item and a non-full inventory; otherwise the action stays
			// incomplete.
			if(m_inventoryItem && girlInventory != null && !girlInventory.InventoryIsFull)
			{
				girlInventory.AttachItem(m_inventoryItem);
				m_parent.ActionCompleted = true;
			}
			break;
		
		case InventoryModificationType.Remove:
			Inventory inventory = m_theGirl.GetComponent<Inventory>();
			if(inventory != null && inventory.HasItem)
			{
				inventory.RemoveItem(true);
				m_parent.ActionCompleted = true;
			}
			break;			
			
		case InventoryModificationType.Drop:
			// Dropping runs only while InventoryIsFull is true; otherwise the action stays
			// incomplete.
			if(girlInventory != null && girlInventory.InventoryIsFull)
			{
				girlInventory.DropItem();
				m_parent.ActionCompleted = true;
			}
			break;
		}
	}
}
