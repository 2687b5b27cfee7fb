/*
 * ZoneConnectorDef adds a description and a zone id to Def's id and name. The zone id is -1 when
 * no zone is given. ZoneConnectorDefList rebuilds its defs from JSON resource text: each
 * object-typed child of the root becomes one def. Save writes each def as an object under an
 * "entry" field, with numbers as strings.
 */
using System;
using System.IO;

using UnityEngine;

public class ZoneConnectorDef : Def
{
	#region members
	String m_description;
	int m_zoneId = -1;
	#endregion

	public ZoneConnectorDef() : base() {}
	public ZoneConnectorDef( string name, string description ) : base(name) {m_description = description;}
	public ZoneConnectorDef(int id, string name, string description, int zoneid) : base(id, name) {m_description = description; m_zoneId = zoneid;}

	#region accessors
	public string Description
	{
		get		{ return m_description; }
		set		{ m_description = value; }
	}

	public int ZoneID
	{
		get { return m_zoneId; }
		set { m_zoneId = value; }
	}
	#endregion
}

public class ZoneConnectorDefList : DefList
{
	public ZoneConnectorDefList() : base() {}
	public ZoneConnectorDefList(string filename  ) : base(filename) {}

	public override bool Load( string filename )
	{
		// Empty text returns false before Reset, so the current defs are kept.
		string buf = FileSystem.LoadResourceText(filename);

		if(buf.Length>0)
		{
			this.Reset();

			JSONObject objj = new JSONObject(buf);

			if(objj.type == JSONObject.Type.OBJECT)
			{
				for(int i=0; i<objj.list.Count; ++i)
				{
					JSONObject jcon = objj.list[i];
					if(jcon.type == JSONObject.Type.OBJECT)
					{
						int id=0;

						// The id is stored as a string; if it is missing or not a number, the list
						// is emptied and the load fails, even partway through.
						try{ id = int.Parse(jcon["id"].str); }
						catch( System.Exception )
						{
							this.Reset();
							return false;
						}

						string name = jcon["name"].str;

						string description = jcon["description"].str;

						// zoneid is optional and is read with an empty-string default, with -1
						// given as the second argument.
						int zoneId = StringUtils.StringToInteger(JSONUtil.GetString(jcon, "zoneid", string.Empty), -1);

						ZoneConnectorDef def = new ZoneConnectorDef(id, name, description, zoneId);
						AddDef(def);
					}
				}
			}
		
			// A root that is not an object still returns true, leaving the list reset and empty.
			return true;
		}
		return false;
	}

	public override bool Save( string filename )
	{
		JSONObject objj = new JSONObject(JSONObject.Type.OBJECT);

		foreach(Def d in m_defs)
		{
			ZoneConnectorDef def = (ZoneConnectorDef)d;
			
			JSONObject tmp = new JSONObject(JSONObject.Type.OBJECT);

			// Numbers are written as strings so that Load, which parses the .str of each field,
			// can read them back.
			tmp.AddField("id", string.Empty+def.ID);
			tmp.AddField("zoneid", string.Empty+def.ZoneID);
			tmp.AddField("name", def.Name);
			tmp.AddField("description", def.Description);

			objj.AddField("entry", tmp);
		}

		// StreamWriter replaces any existing file with this content.
		using(StreamWriter sw = new StreamWriter(filename))
		{
			sw.Write(objj.Print(true));
			return true;
		}
	}
}
