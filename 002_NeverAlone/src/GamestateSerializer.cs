using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

/// <summary>
/// A profile's saved values, kept by key as invariant text so that any of the typed loads can
/// read a value that another typed save wrote. Subclasses decide where the values are stored.
/// </summary>
public abstract class GamestateSerializer
{
	protected Dictionary<string, string> m_values = new Dictionary<string, string>();

	public virtual bool HasKey(string key)
	{
		return m_values.ContainsKey(key);
	}

	/// <summary>
	/// Null when the key is missing.
	/// </summary>
	public virtual string LoadString(string key)
	{
		string value;
		return m_values.TryGetValue(key, out value) ? value : null;
	}

	public int LoadInt(string key)
	{
		string value = LoadString(key);
		int result;
		if (value != null && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
		{
			return result;
		}
		// A float saved under the key reads as its whole part.
		return (int)StringUtils.StringToFloat(value);
	}

	public float LoadFloat(string key)
	{
		return StringUtils.StringToFloat(LoadString(key));
	}

	public bool LoadBool(string key)
	{
		return StringUtils.StringToBool(LoadString(key), false);
	}

	public void Save(string key, string value)
	{
		Write(key, value);
	}

	public void Save(string key, int value)
	{
		Write(key, value.ToString(CultureInfo.InvariantCulture));
	}

	public void Save(string key, float value)
	{
		Write(key, value.ToString("R", CultureInfo.InvariantCulture));
	}

	public void Save(string key, bool value)
	{
		Write(key, value ? "true" : "false");
	}

	protected virtual void Write(string key, string value)
	{
		m_values[key] = value;
	}

	public virtual void DeleteKey(string key)
	{
		m_values.Remove(key);
	}

	/// <summary>
	/// Forgets every value; the store keeps them until the next Commit.
	/// </summary>
	public virtual void Reset()
	{
		m_values.Clear();
	}

	public bool HasSaveSlot(int slot)
	{
		return HasKey("SAVESLOT_INDEX_" + slot);
	}

	/// <summary>
	/// The values as a JSON object of strings.
	/// </summary>
	public virtual byte[] GetBytes()
	{
		return Encoding.UTF8.GetBytes(JsonSerializer.Serialize(m_values));
	}

	/// <summary>
	/// Replaces the values with those of a JSON object, as GetBytes writes it. Throws when the data
	/// is not such an object.
	/// </summary>
	public virtual void Load(byte[] data)
	{
		ReadJSON(Encoding.UTF8.GetString(data));
	}

	protected void ReadJSON(string text)
	{
		Dictionary<string, string> values = new Dictionary<string, string>();
		using (JsonDocument document = JsonDocument.Parse(text))
		{
			foreach (JsonProperty property in document.RootElement.EnumerateObject())
			{
				JsonElement value = property.Value;
				if (value.ValueKind == JsonValueKind.String)
				{
					values[property.Name] = value.GetString();
				}
				else if (value.ValueKind == JsonValueKind.True || value.ValueKind == JsonValueKind.False)
				{
					values[property.Name] = value.ValueKind == JsonValueKind.True ? "true" : "false";
				}
				else if (value.ValueKind != JsonValueKind.Null)
				{
					values[property.Name] = value.GetRawText();
				}
			}
		}
		m_values = values;
	}

	public virtual void Update()
	{
	}

	/// <summary>
	/// Writes the values to the store they were loaded from.
	/// </summary>
	public abstract void Commit();

	/// <summary>
	/// Reads the values from the store at the path, which later commits write to.
	/// </summary>
	public abstract void Load(string path);

	/// <summary>
	/// Removes the store and the values.
	/// </summary>
	public abstract void Delete();

	public abstract string GetName();
}
