/*
 * Editable graph of zone nodes keyed by ids the layout assigns itself. Each node holds links to
 * its neighbours, and AttachNodes and AttachCallback add a link on both sides. BuildConnectionList
 * turns those links into a list of unordered pairs with no duplicates. AttachCallback pairs two
 * successive picks through m_cachedAttachment. Nodes are saved to JSON and read back from it, and
 * loading raises the next id past every id read.
 */
using System;
using System.IO;
using System.Collections.Generic;

using UnityEngine;


public class ZoneConnection
{
	#region members
	public int id;
	public int id2;
	#endregion

	public ZoneConnection(int i, int i2)
	{
		this.id = i;
		this.id2 = i2;
	}

	#region functions
	/// <summary>
	/// Order does not matter, so (3,7) equals (7,3).
	/// </summary>
	public bool IsEqual(int i, int i2)
	{
		if( (this.id == i && this.id2 == i2) || (this.id == i2 && this.id2 == i) ) 
		{
			return true;
		}
		return false;
	}
	#endregion
}

public class ZoneLayout
{
	#region members
	/// <summary>
	/// Next id to hand out; it resets only in Reset.
	/// </summary>
	private int m_uniqueId;
	private Dictionary < int, ZoneNode > m_zones = new Dictionary < int, ZoneNode >();
	/// <summary>
	/// -1 means no first pick is waiting for AttachCallback.
	/// </summary>
	private int m_cachedAttachment = -1;
	private int m_selectedId = -1;
	private List<ZoneConnection> m_cachedConnections = new List<ZoneConnection>();
	#endregion

	public ZoneLayout() { }
	public ZoneLayout(string filename) { DeserializeFromDisk(filename); }

	#region accessors
	public int Selected
	{
		get { return m_selectedId; }
		set {}
	}
	#endregion

	#region functions
	public void Reset()
	{
		m_zones.Clear();
		m_cachedAttachment = -1;
		m_uniqueId = 0;
		m_selectedId = -1;
	}

	/// <summary>
	/// Takes m_uniqueId without advancing it; AddZoneToDictionary advances it once the node is
	/// stored.
	/// </summary>
	ZoneNode CreateEmptyZone()
	{
		ZoneNode node = new ZoneNode(m_uniqueId, new Rect(10, 25, 100, 100));
		return node;
	}

	void AddZoneToDictionary(ZoneNode node)
	{
		// Dictionary.Add throws if a node with the same ID is already stored.
		m_zones.Add(node.ID, node);
		m_uniqueId++;
	}

	public ZoneNode CreateZone()
	{
		ZoneNode node = CreateEmptyZone();
		AddZoneToDictionary(node);

		m_selectedId = node.ID;

		return node;
	}

	public bool GetNode( int i, out ZoneNode node )
	{
		if( m_zones.TryGetValue( i, out node ) )
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Linear scan that returns the first node with a matching ZoneID in dictionary order.
	/// </summary>
	public bool GetNodeByZoneID( int i, out ZoneNode node )
	{
		foreach( KeyValuePair< int, ZoneNode > kp in m_zones )
		{
			if( kp.Value.ZoneID == i )
			{
				node = kp.Value;
				return true;
			}
		}

		node = null;
		return false;
	}

	/// <summary>
	/// The node drops its own links and its neighbours drop theirs to it, so none is left
	/// pointing at it.
	/// </summary>
	public void DeleteNode(ZoneNode node)
	{
		node.DetachAll();
		DetachNode(node.ID);

		m_zones.Remove(node.ID);

		node = null;
		m_selectedId = -1;
	}

	public bool GetSelection( out ZoneNode node)
	{
		node = new ZoneNode();

		// No selection yields false with a null node.
		if(m_selectedId == -1)
		{
			node = null;
			return false;
		}

		if( m_zones.TryGetValue( m_selectedId, out node ) )
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// A link sits on both of its nodes, so node 1 listing 2 and node 2 listing 1 become one (1,2)
	/// entry through AddConnection's order-free check.
	/// </summary>
	public void BuildConnectionList()
	{
		m_cachedConnections.Clear();

		foreach( KeyValuePair< int, ZoneNode > kp in m_zones )
		{
			int[] attachments;
			if( kp.Value.GatherAttachments( out attachments ) )
			{
				foreach( int attachment in attachments )
				{
					this.AddConnection( kp.Value.ID, attachment );
				}

			}
		}
	}

	public void GatherConnectionList( out List<ZoneConnection> zoneConnections )
	{
		BuildConnectionList();

		zoneConnections = new List<ZoneConnection>();
		// Returns a copy, so changes by the caller do not touch the cache.
		zoneConnections.AddRange(m_cachedConnections); // don't reference
	}

	public void GatherZoneList( out List<ZoneNode> zoneNodes )
	{
		zoneNodes = new List<ZoneNode>( m_zones.Values );
	}

	/// <summary>
	/// Links both sides; an id with no node is skipped, so the other side still links.
	/// </summary>
	public void AttachNodes( int id1, int id2 )
	{
		ZoneNode node;

		if( m_zones.TryGetValue( id1, out node ) )
		{
			node.Attach( id2 );
		}

		node = null;

		if( m_zones.TryGetValue( id2, out node ) )
		{
			node.Attach( id1 );
		}
	}

	/// <summary>
	/// The first call stores the id. The second call links both nodes and clears it. Example: picks
	/// 4 then 9 give 4.Attach(9) and 9.Attach(4).
	/// </summary>
	public void AttachCallback(int i)
	{
		if(m_cachedAttachment == -1)
		{
			m_cachedAttachment = i;
		}
		else
		{
			ZoneNode node;

			if( m_zones.TryGetValue( i, out node ) )
			{
				node.Attach( m_cachedAttachment );
			}

			node = null;

			if( m_zones.TryGetValue( m_cachedAttachment, out node ) )
			{
				node.Attach( i );
			}

			m_cachedAttachment = -1;
		}
	}

	/// <summary>
	/// Removes links to i from every node, including any that did not hold one.
	/// </summary>
	public void DetachNode(int i)
	{
		foreach( KeyValuePair< int, ZoneNode > kp in m_zones )
		{
			kp.Value.Detach( i );
		}
	}

	public void AddConnection(int i, int i2)
	{
		bool found = false;
		foreach(ZoneConnection kp in m_cachedConnections)
		{
			if(kp.IsEqual(i, i2))
			{
				found = true;
				break;
			}
		}

		if(found == false)
		{
			ZoneConnection connection = new ZoneConnection(i, i2);

			m_cachedConnections.Add(connection);
		}
	}

	public void SelectionCallback(int i)
	{
		m_selectedId = i;
	}

	/// <summary>
	/// Changes only node i2, which drops its link to i; node i keeps its link to i2.
	/// </summary>
	public void DetachFrom(int i, int i2)
	{
		ZoneNode node;
		
		if( m_zones.TryGetValue( i2, out node ) )
		{
			node.Detach( i );
		}
	}
	#endregion

	#region file
	public bool SerializeToDisk(string filename)
	{
		// The file is replaced by one JSON object that each node writes itself into.
		using(StreamWriter sw = new StreamWriter(filename))
		{
			JSONObject zonelist = new JSONObject(JSONObject.Type.OBJECT);

			foreach( KeyValuePair< int, ZoneNode > kp in m_zones )
			{
				kp.Value.Serialize(zonelist);
			}

			sw.Write(zonelist.Print(true));
		}
		return false;
	}

	public bool DeserializeFromDisk(string filename)
	{
		string buf = FileSystem.LoadResourceText(filename);

		// Empty text returns true with the layout unchanged.
		if(buf.Length>0)
		{
			JSONObject zonelist = new JSONObject(buf);

			if(zonelist.type == JSONObject.Type.OBJECT)
			{
				for(int i=0; i<zonelist.list.Count; ++i)
				{
					ZoneNode node = CreateEmptyZone();
					
					JSONObject obj = zonelist.list[i];
					node.Deserialize(obj);

					// Stored under the ID set by Deserialize, not the id CreateEmptyZone gave.
					AddZoneToDictionary(node);

					if(node.ID >= m_uniqueId) 
						m_uniqueId = node.ID +1;
				}
			}
			else
			{
				return false;
			}
		}
		return true;
	}
	#endregion
}
