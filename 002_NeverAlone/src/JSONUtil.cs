/// <summary>
/// Reads fields of a JSON object with a fallback. The data files write most values as strings, so
/// the number and bool readers also accept a string field.
/// </summary>
public static class JSONUtil
{
	public static string GetString(JSONObject obj, string key)
	{
		return GetString(obj, key, string.Empty);
	}

	/// <summary>
	/// A number or bool field reads as its JSON text; a missing or null field gives def.
	/// </summary>
	public static string GetString(JSONObject obj, string key, string def)
	{
		JSONObject field = Field(obj, key);
		if (field == null || field.type == JSONObject.Type.NULL)
		{
			return def;
		}
		if (field.type == JSONObject.Type.STRING)
		{
			return field.str;
		}
		return field.Print();
	}

	public static int GetInt(JSONObject obj, string key)
	{
		return GetInt(obj, key, 0);
	}

	public static int GetInt(JSONObject obj, string key, int def)
	{
		JSONObject field = Field(obj, key);
		if (field != null && field.type == JSONObject.Type.NUMBER)
		{
			return (int)field.n;
		}
		return StringUtils.StringToInteger(GetString(obj, key, null), def);
	}

	public static float GetFloat(JSONObject obj, string key, float def)
	{
		JSONObject field = Field(obj, key);
		if (field != null && field.type == JSONObject.Type.NUMBER)
		{
			return field.n;
		}
		string text = GetString(obj, key, null);
		return string.IsNullOrEmpty(text) ? def : StringUtils.StringToFloat(text);
	}

	public static bool GetBool(JSONObject obj, string key, bool def)
	{
		JSONObject field = Field(obj, key);
		if (field != null && field.type == JSONObject.Type.BOOL)
		{
			return field.b;
		}
		return StringUtils.StringToBool(GetString(obj, key, null), def);
	}

	public static bool HasArray(JSONObject obj, string key)
	{
		JSONObject field = Field(obj, key);
		return field != null && field.type == JSONObject.Type.ARRAY;
	}

	private static JSONObject Field(JSONObject obj, string key)
	{
		if (obj == null || !obj.HasField(key))
		{
			return null;
		}
		return obj.GetField(key);
	}
}
