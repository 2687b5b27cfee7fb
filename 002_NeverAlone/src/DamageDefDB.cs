using System;

/// <summary>
/// The damage definitions that triggers name by id, read from damagedefs.txt: repeated
/// "entry" objects with id, name, type (a DamageType name), initial, persecond, ragdoll and
/// instakill. A missing file leaves the list empty.
/// </summary>
public class DamageDefDB : DefDatabase
{
	public DamageDefDB() : base()
	{
		string text = FileSystem.LoadText(FilePaths.DamageDefsFilename);
		if (string.IsNullOrEmpty(text))
		{
			return;
		}

		JSONObject defs = new JSONObject(text);
		if (defs.type != JSONObject.Type.OBJECT)
		{
			return;
		}

		for (int i = 0; i < defs.list.Count; ++i)
		{
			JSONObject entry = defs.list[i];
			if (entry.type != JSONObject.Type.OBJECT)
			{
				continue;
			}

			DamageDef def = new DamageDef(StringUtils.StringToInteger(JSONUtil.GetString(entry, "id", string.Empty), Def.DefaultValue), JSONUtil.GetString(entry, "name", string.Empty));
			def.Damagetype = (DamageType)Enum.Parse(typeof(DamageType), JSONUtil.GetString(entry, "type", DamageType.Spirit.ToString()), true);
			def.InitialDamage = JSONUtil.GetFloat(entry, "initial", 0.0f);
			def.DamagePerSecond = JSONUtil.GetFloat(entry, "persecond", 0.0f);
			def.Ragdoll = JSONUtil.GetBool(entry, "ragdoll", false);
			def.InstaKill = JSONUtil.GetBool(entry, "instakill", false);
			m_defList.AddDef(def);
		}
	}
}
