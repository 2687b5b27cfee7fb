/*
 * Holds at most one item GameObject and calls the InventoryModified delegate whenever an item is
 * added or removed. Adding replaces the previous item without sending a removal notice for it.
 */
using UnityEngine;
using System;

public class InventoryArgs : EventArgs {
	public GameObject m_inventoryObj;
	public bool m_added;

	public InventoryArgs(GameObject obj, bool added) {
		m_inventoryObj = obj;
		m_added = added;
	}
}

public class Inventory : MonoBehaviour
{
    public delegate void InventoryHandler(Inventory inventory, InventoryArgs args);
    public InventoryHandler InventoryModified;
   
    private GameObject m_currentItem;
    
    // Use this for initialization
    void Start ()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void AddItem(GameObject theItem)
    {
        m_currentItem = theItem;
        if (InventoryModified != null)
            InventoryModified(this, new InventoryArgs(m_currentItem, true));
    }

    public void RemoveItem(bool destroy = false)
    {
        // Listeners hear about the removal while the item still exists, before it is destroyed and
        // the slot is cleared.
        if (InventoryModified != null)
            InventoryModified(this, new InventoryArgs(m_currentItem, false));

        if (destroy)
            Destroy(m_currentItem);

        m_currentItem = null;
    }

    public GameObject GetItem()
    {
        return m_currentItem;
    }

    public bool HasItem
    {
        get
        {
            return (m_currentItem != null);
        }
    }

    public void Clone(Inventory prevInventory)
    {
        if (prevInventory == null)
            return;

        this.m_currentItem = prevInventory.m_currentItem;
        // The delegate is copied too, so the same listeners receive events from this inventory.
        this.InventoryModified = prevInventory.InventoryModified;
    }
}
