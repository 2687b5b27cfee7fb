/*
 * ZoneDef pairs a Def's id and name with a map name and a default-zone flag. ZoneDefList loads
 * these from JSON resource text, one def per object-typed child of the root, and saves them back
 * under "entry" fields. FindDefaultZone gives the id of the first def with the flag set, or -1 if
 * there is none. ZoneDefDB builds its list from the zone defs file path.
 */
using System;
using System.IO;


public class ZoneDef : Def
{
	#region members
	String m_mapname;
	bool m_defaultZone;
	#endregion

	public ZoneDef() : base() {}
	public ZoneDef( string name, string mapname ) : base(name) {m_mapname = mapname;}
	public ZoneDef(int id, string name, string mapname, bool defaultZone) : base(id, name) {m_mapname = mapname; m_defaultZone = defaultZone;}

	#region accessors
	public string Mapname
	{
		get		{ return m_mapname; }
		set		{ m_mapname = value; }
	}

	public bool DefaultZone
	{
		get { return m_defaultZone; }
		set { m_defaultZone = value; }
	}
	#endregion
}

public class ZoneDefList : DefList
{
	public ZoneDefList() : base() {}
	public ZoneDefList(string filename  ) : base(filename) {}

	public int FindDefaultZone()
	{
		// Find returns the first match in list order, so if several zones are flagged default, the
		// earliest one loaded wins.
		Def def = m_defs.Find(x => (x as ZoneDef).DefaultZone == true);
		return def==null ? -1 : def.ID;
	}

	public override bool Load( string filename )
	{
		string buf = FileSystem.LoadResourceText(filename);

		// Empty text returns false without resetting, so the defs already held remain.
		if(buf.Length>0)
		{
			this.Reset();

			JSONObject objj = new JSONObject(buf);

			if(objj.type == JSONObject.Type.OBJECT)
			{
				for(int i=0; i<objj.list.Count; ++i)
				{
					JSONObject jzone = objj.list[i];
					if(jzone.type == JSONObject.Type.OBJECT)
					{
						int id=0;

						// A missing or non-numeric id empties the list and fails the whole load.
						try{ id = int.Parse(jzone["id"].str); }
						catch( System.Exception )
						{
							this.Reset();
							return false;
						}

						string name = jzone["name"].str;

						string mapname = jzone["mapname"].str;

						// The "default" key is optional and counts as false when absent.
						bool defaultZone = JSONUtil.GetBool(jzone, "default", false);

						ZoneDef def = new ZoneDef(id, name, mapname, defaultZone);
						AddDef(def);
					}
				}
			}
		
			return true;
		}
		return false;
	}

	public override bool Save( string filename )
	{
		JSONObject objj = new JSONObject(JSONObject.Type.OBJECT);

		foreach(Def d in m_defs)
		{
			ZoneDef def = (ZoneDef)d;
			
			JSONObject tmp = new JSONObject(JSONObject.Type.OBJECT);

			tmp.AddField("id", string.Empty+def.ID);
			tmp.AddField("name", def.Name);
			tmp.AddField("mapname", def.Mapname);
			// Written as a JSON bool, unlike the id, which is written as a string so that
			// int.Parse can read it.
			tmp.AddField("default", def.DefaultZone);

			objj.AddField("entry", tmp);
		}

		using(StreamWriter sw = new StreamWriter(filename))
		{
			sw.Write(objj.Print(true));
			return true;
		}
	}
}

public class ZoneDefDB : DefDatabase
{
	public ZoneDefDB() : base() 
	{
		// Passing the path to the list constructor ties this database to the zone defs file.
		m_defList = new ZoneDefList(FilePaths.ZoneDefsFilename);
	}
}
