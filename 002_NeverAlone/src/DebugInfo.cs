/*
 * Keeps rows of labelled debug values in the order they are added. Each typed AddField overload
 * turns its value into text and passes it to the four-argument overload, which stores the label,
 * the text, a colour and a bold flag. Numbers are formatted with the invariant culture, so the
 * decimal separator is a dot.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Lines of labelled values that debug publishers report, each with its colour.
/// </summary>
public class DebugInfo
{
	private class Field
	{
		public string m_label;
		public string m_value;
		public Color m_color;
		public bool m_bold;
	}

	private List<Field> m_fields = new List<Field>();

	public void AddField(string label, string value)
	{
		// A plain field is white and not bold.
		AddField(label, value, Color.white, false);
	}

	public void AddField(string label, string value, Color color, bool bold)
	{
		Field field = new Field();
		field.m_label = label;
		field.m_value = value;
		field.m_color = color;
		field.m_bold = bold;
		m_fields.Add(field);
	}

	public void AddField(string label, float value, int decimals)
	{
		// For example, 3.14159 with 2 decimals gives format "F2" and the text "3.14".
		AddField(label, value.ToString("F" + decimals, CultureInfo.InvariantCulture));
	}

	public void AddField(string label, bool value)
	{
		AddField(label, value ? "true" : "false");
	}

	public void AddField(string label, Vector3 value, int decimals)
	{
		string format = "F" + decimals;
		AddField(label, "(" + value.x.ToString(format, CultureInfo.InvariantCulture) + ", " + value.y.ToString(format, CultureInfo.InvariantCulture) + ", " + value.z.ToString(format, CultureInfo.InvariantCulture) + ")");
	}
}
