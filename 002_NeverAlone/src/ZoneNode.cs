/*
 * A node with an id, a window rectangle, a zone id and a list of attached node ids, which it
 * writes to and reads from JSON. Attach and Detach edit that list, and GatherAttachments copies it
 * out.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ZoneNode
{
	int m_id;
		string name = "Zone";
		Rect rect = new Rect();
	string m_mapname = string.Empty;

	List<int> m_attachments = new List<int>();
	int m_zoneId = -1;

	public ZoneNode ()
	{
	}

	/// <summary>
	/// Names the node after its id; for example, id 3 gives "Zone 3".
	/// </summary>
	public ZoneNode (int id, Rect _rect)
	{
		m_id = id;
		rect = _rect;
		name = name + " " + id;
	}

	public string Name
	{
		get
		{
			return name;
		}
		set
		{
			name = value;
		}
	}

	public string Mapname
	{
		get
		{
			return m_mapname;
		}
		set
		{
			m_mapname = value;
		}
	}

	public int ID
	{
		get
		{
			return m_id;
		}
		set
		{
			m_id = value;
		}
	}

	public int ZoneID
	{
		get
		{
			return m_zoneId;
		}
		set
		{
			m_zoneId = value;
		}
	}

	public Rect WindowRect
	{
		get
		{
			return rect;
		}
		set
		{
			rect = value;
		}
	}

	/// <summary>
	/// Fields are nested under a "Zone" key, while Deserialize reads them straight from the object
	/// it receives, so callers must pass it the inner object. Name and Mapname are not written.
	/// </summary>
	public void Serialize( JSONObject obj )
	{
		JSONObject data = new JSONObject( JSONObject.Type.OBJECT );

        data.AddField( "ID", m_id );
				// ZONEID is stored as a string, and Deserialize reads it back as a string before
				// parsing it.
				data.AddField( "ZONEID", m_zoneId.ToString() );

				JSONObject coords = new JSONObject( JSONObject.Type.ARRAY );
				coords.Add( rect.x );
				coords.Add( rect.y );
				coords.Add( rect.width );
				coords.Add( rect.height );
				data.AddField( "RECT", coords );

				JSONObject attachments = new JSONObject( JSONObject.Type.ARRAY );
				foreach( int attachment in m_attachments )
				{
					attachments.Add( attachment );
				}
				data.AddField( "ATTACHMENTS", attachments );

		obj.AddField( "Zone", data );
	}

	public void Deserialize( JSONObject obj )
	{
		m_id = JSONUtil.GetInt( obj, "ID" );
		m_zoneId = StringUtils.StringToInteger(JSONUtil.GetString(obj, "ZONEID"), -1);

		// RECT must hold x, y, width and height in that order; without it the rect is empty.
		if ( JSONUtil.HasArray( obj, "RECT" ) )
		{
			JSONObject coords = obj["RECT"];
			rect = new Rect( coords[0].n, coords[1].n, coords[2].n, coords[3].n );
		}
		else
		{
			rect = new Rect();
		}

		if ( JSONUtil.HasArray( obj, "ATTACHMENTS" ) )
		{
			JSONObject attachments = obj["ATTACHMENTS"];
			// Attachments are appended to the existing list, not put in its place.
			foreach( JSONObject attachment in attachments.list )
			{
				m_attachments.Add( (int)attachment.n );
			}
		}
	}

	public void Attach( int id )
	{
    // Repeats and the node's own id are ignored, so Attach never adds an id twice.
    if ( m_attachments.FindIndex( delegate( int _id ) { return _id == id; } ) != -1 )
			return;

		if ( id == m_id )
			return;
		
    m_attachments.Add( id );
	}

	public void Detach( int id )
	{
    m_attachments.Remove( id );
	}

	public void DetachAll()
	{
			m_attachments.Clear();
	}

	/// <summary>
	/// Returns false with an empty array when nothing is attached; otherwise returns true with a
	/// copy of the ids in attach order.
	/// </summary>
	public bool GatherAttachments( out int[] attachments )
	{
		if (m_attachments.Count == 0)
		{
			attachments = new int[0];
			return false;
		}

		attachments = new int[m_attachments.Count];
		int index = 0;
		foreach ( int attachment in m_attachments )
		{
			attachments[index] = attachment;
			index++;
		}
		return true;
	}
}
