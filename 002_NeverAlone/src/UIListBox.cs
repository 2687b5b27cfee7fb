/*
 * Draws a vertical list of text rows with Unity's immediate-mode GUI and tracks one selected row.
 * Labels and user data are kept in two parallel lists that AddString keeps the same length, so
 * Selection indexes both. IncrementSelection and DecrementSelection move the selection with
 * wrap-around. Draw renders the selected row as a box and the rest as labels.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIListBox
{
	public int Count { get { return m_labels.Count; } }
	public int Selection { get { return m_index; } }
	
	private int m_index;
	private Rect m_rect = new Rect();
	private GUIStyle m_style = new GUIStyle();
	private GUIStyle m_labelStyle = new GUIStyle();
	private List<string> m_labels = new List<string>();
	private List<object> m_userdata = new List<object>();
	
	public UIListBox(Rect rect)
	{
		// The rect is inset by one pixel on each side: x moves right by 1 and width shrinks by 2.
		m_rect = rect;
		m_rect.x += 1;
		m_rect.width -= 2;
	}
	
	public UIListBox(Rect rect, GUIStyle style, GUIStyle labelStyle)
	{
		m_rect = rect;
		m_rect.x += 1;
		m_rect.width -= 2;
		
		m_style = style;
		m_labelStyle = labelStyle;
	}
	
	public void AddString(string label, object userdata = null)
	{
		m_labels.Add(label);
		// A null userdata gets a placeholder object so both lists keep matching indices.
		if (userdata == null)
			m_userdata.Add(new object());
		else
			m_userdata.Add(userdata);
	}
	
	public void Reset()
	{
		m_index = 0;
		m_labels.Clear();
		m_userdata.Clear();
	}
	
	public string GetSelectionString()
	{
		// An empty list returns fixed placeholder text instead of indexing.
		if (m_labels.Count < 1)
			return "No Entries";
		
		return m_labels[Selection];
	}
	
	public object GetSelectionUserData()
	{
		if (m_userdata.Count < 1)
			return new object();
		
		return (object)m_userdata[Selection];
	}
	
	public int IncrementSelection()
	{
		if (m_labels.Count < 1)
			return 0;
		
		
		// Past the end the selection wraps to the first row; with three labels, index 2 goes to 0.
		if (m_index < m_labels.Count - 1)
		{
			return ++m_index;
		}
		else
		{
			m_index = 0;
			return m_index;
		}
	}
	
	public int DecrementSelection()
	{
		if (m_labels.Count < 1)
			return 0;
		
		if (m_index > 0)
		{
			return --m_index;
		}
		else
		{
			// From the first row the selection wraps to the last, so with three labels 0 becomes
			// 2.
			m_index = m_labels.Count - 1;
			return m_index;
		}
	}
	
	public void Draw()
	{
		// Rows are 20 pixels high and stacked from the rect's top; GUI calls must run inside
		// OnGUI.
		int count = 0;
		foreach (string label in m_labels)
		{
			Rect rect = new Rect(m_rect);
			rect.y = m_rect.y+count*20;
			rect.height = 20;
			
			if (count == Selection)
			{
				GUI.Box(rect, new GUIContent(label), m_style);
			}
			else
			{
				GUI.Label(rect, new GUIContent(label), m_labelStyle);
			}
			
			count++;
		}
	}
}
