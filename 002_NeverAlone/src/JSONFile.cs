using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// A data file of entries: one JSON object whose fields (all named "entry") are the entry objects.
/// </summary>
public class JSONFile
{
	private List<JSONObject> m_entries = new List<JSONObject>();

	public JSONFile()
	{
	}

	/// <summary>
	/// Reads the file, calls onRead once, then onEntry for each entry object in file order.
	/// Returns false, calling neither, when the file is missing, empty or not a JSON object.
	/// </summary>
	public bool Load(string path, Action onRead, Action<JSONObject> onEntry)
	{
		string text = FileSystem.LoadText(path);
		if (string.IsNullOrEmpty(text))
		{
			return false;
		}

		JSONObject root = new JSONObject(text);
		if (root.type != JSONObject.Type.OBJECT)
		{
			return false;
		}

		if (onRead != null)
		{
			onRead();
		}

		for (int i = 0; i < root.list.Count; ++i)
		{
			JSONObject entry = root.list[i];
			if (entry.type == JSONObject.Type.OBJECT && onEntry != null)
			{
				onEntry(entry);
			}
		}
		return true;
	}

	/// <summary>
	/// A new empty entry that Save will write.
	/// </summary>
	public JSONObject CreateEntry()
	{
		JSONObject entry = new JSONObject(JSONObject.Type.OBJECT);
		m_entries.Add(entry);
		return entry;
	}

	public bool Save(string path)
	{
		JSONObject root = new JSONObject(JSONObject.Type.OBJECT);
		for (int i = 0; i < m_entries.Count; ++i)
		{
			root.AddField("entry", m_entries[i]);
		}

		try
		{
			File.WriteAllText(path, root.Print(true));
		}
		catch (Exception)
		{
			return false;
		}
		return true;
	}
}
