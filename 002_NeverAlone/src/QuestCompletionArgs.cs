/*
 * Event arguments carrying the ID and title of a completed quest.
 */
using System;
using UnityEngine;

public class QuestCompletionArgs : System.EventArgs
{
	public int m_questID;
	public string m_questTitle;

	public QuestCompletionArgs(int id, string title)
	{
		m_questID = id;
		m_questTitle = title;
	}
}
