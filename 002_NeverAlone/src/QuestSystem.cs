/*
 * Keeps a list of quests, each with a unique id, plus one active quest id, and raises
 * QuestCompletionOccurred when the active quest's tracked variable reaches its goal.
 * OnVariableChanged compares each changed variable with the active quest's current-value key; on
 * completion it clears the active id before invoking the handler. Load reads quest definitions
 * from a JSON resource through FromJSON and moves m_nextID past every loaded id, so later AddQuest
 * calls do not reuse an id. Save writes the ToJSON output back to the same path. Commit and Revert
 * snapshot and restore only the active id, not the list.
 */
using System.Collections.Generic;
using System.IO;

public class QuestSystem : Singleton<QuestSystem>
{
	/// <summary>
	/// The handler receives the completed quest's unique id and title.
	/// </summary>
	public delegate void QuestCompletionHandler(QuestCompletionArgs args);
	
	/// <summary>
	/// The next id AddQuest hands out; Load raises it above the largest loaded id.
	/// </summary>
	private int							m_nextID;
	private List<QuestItem>				m_questList = new List<QuestItem>();
	/// <summary>
	/// -1 means no quest is active; every check treats any negative value as none.
	/// </summary>
	private int							m_activeQuestID = -1;
	/// <summary>
	/// Holds the value saved by the last Commit, or -1 before any Commit.
	/// </summary>
	private int							m_activeQuestIDBackup = -1;
	public QuestCompletionHandler		QuestCompletionOccurred;

	public void Commit()
	{
		m_activeQuestIDBackup = m_activeQuestID;
	}

	public void Revert()
	{
		m_activeQuestID = m_activeQuestIDBackup;
	}

	/// <summary>
	/// Integer example: if the maximum key holds 5, a new value of 5 completes and 4 does not;
	/// without a maximum, any value above 0 completes. Other variable types never complete.
	/// </summary>
	public void OnVariableChanged(VarChangedEvent args)
	{
		if (m_activeQuestID < 0)
			return;

		bool completed = false;
		QuestItem qi = ActiveQuest;
		if (qi == null)
			return;

		if (args.key == qi.m_currentValueKey)
		{
			VariableDatabase vd = Game.Acquire<VariableDatabase>();
			if (vd == null)
				return;
			switch (args.type)
			{
				case VarType.Integer:
					if (qi.m_hasMaximum)
					{
						int maxValue = vd.GetIntValue(qi.m_maxValueKey);
						if (args.newIntVal >= maxValue)
							completed = true;
					}
					else
					{
						if (args.newIntVal > 0)
							completed = true;
					}
					break;
				case VarType.Float:
					if (qi.m_hasMaximum)
					{
						float maxValue = vd.GetFloatValue(qi.m_maxValueKey);
						if (args.newFloatVal >= maxValue)
							completed = true;
					}
					else
					{
						if (args.newFloatVal > 0)
							completed = true;
					}
					break;
			}

			if (completed)
			{
				// Clearing before the callback means a handler that activates another quest is not
				// undone afterwards.
				m_activeQuestID = -1;

				if (QuestCompletionOccurred != null)
					QuestCompletionOccurred(new QuestCompletionArgs(qi.UniqueID, qi.m_title));
			}
		}
	}

	public void AddQuest(string title, string description, string curKey, string maxKey)
	{
		// New quests always track variables and have no maximum.
		m_questList.Add(new QuestItem(m_nextID++, title, description, curKey, maxKey, true, false));
	}

	public int QuestCount
	{
		get { return m_questList.Count; }
	}

	/// <summary>
	/// idx is a list position, not a UniqueID; out-of-range gives null.
	/// </summary>
	public QuestItem GetQuest(int idx)
	{
		if ((idx >= 0) && (idx < m_questList.Count))
			return m_questList[idx];
		return null;
	}

	public void RemoveQuest(int idx)
	{
		if ((idx >= 0) && (idx < m_questList.Count))
			m_questList.RemoveAt(idx);
	}

	/// <summary>
	/// Returns the first match in list order, or null when there is none.
	/// </summary>
	public QuestItem FindQuest(string title)
	{
		return m_questList.Find((QuestItem questitem) => {
			return questitem.m_title == title;
		});
	}

	public QuestItem FindQuest(int id)
	{
		return m_questList.Find((QuestItem questitem) => {
			return questitem.UniqueID == id;
		});
	}

	public int ActiveQuestID
	{
		get { return m_activeQuestID; }
		// Rejects, without any error, a variable-tracked quest whose key is empty or unknown,
		// whose maximum has a different type, or that is already complete (e.g. Integer current 3,
		// maximum 3). Ids not in the list, and quests that do not use variables, are accepted
		// unchecked.
		set {
			QuestItem qi = FindQuest(value);
			if( (qi != null) && qi.m_useVariables )
			{
				VariableDatabase vd = Game.Acquire<VariableDatabase>();
				if (vd == null)
					return;
				
				VarType curType = vd.GetType(qi.m_currentValueKey);
				VarType maxType = vd.GetType(qi.m_maxValueKey);
				
				if (qi.m_currentValueKey.Length == 0)
					return;

				if (curType == VarType.Invalid)
					return;

				if (qi.m_hasMaximum && (curType != maxType))
					return;

				switch (curType)
				{
				case VarType.Integer:
					int curValue = vd.GetIntValue(qi.m_currentValueKey);
					// With no maximum, 1 mirrors the above-zero completion test for integers.
					int maxValue = qi.m_hasMaximum ? vd.GetIntValue(qi.m_maxValueKey) : 1;
					if (curValue >= maxValue)
						return;
					break;
				case VarType.Float:
					float curValue2 = vd.GetFloatValue(qi.m_currentValueKey);
					float maxValue2 = qi.m_hasMaximum ? vd.GetFloatValue(qi.m_maxValueKey) : 0.001f;
					if (curValue2 >= maxValue2)
						return;
					break;
				default:
					return;
				}
			}
			
			m_activeQuestID = value;
		}
	}

	public QuestItem ActiveQuest
	{
		// Can be null while HasActiveQuest is true, if the id is not in the list.
		get { 
			if (m_activeQuestID < 0)
				return null;
			return FindQuest(m_activeQuestID); 
		}
	}

	public bool HasActiveQuest
	{
		get { return m_activeQuestID >= 0; }
	}

	public void ClearActiveQuest()
	{
		m_activeQuestID = -1;
	}

	public int GetTitles(out string[] titles)
	{
		titles = new string[m_questList.Count];
		for (int i = 0; i < m_questList.Count; ++i)
			titles[i] = m_questList[i].m_title;
		
		return m_questList.Count;
	}

	public void Clear()
	{
		// Leaves m_nextID and the active id untouched.
		m_questList.Clear();
	}

	public void Load()
	{
		m_activeQuestID = -1;

		string serializedString = FileSystem.LoadResourceText(FilePaths.QuestSystemPath);
		// An empty resource keeps the current list as it is.
		if(serializedString.Length > 0)
		{
			Clear();
			FromJSON(serializedString);
			//assign nextID
			foreach(QuestItem item in m_questList)
			{
				// Example: loaded ids 0, 4, 2 with m_nextID at 0 leave m_nextID at 5.
				if(item.UniqueID >= m_nextID)
					m_nextID = item.UniqueID + 1;
			}
		}
	}

	public void Save()
	{
		string json = ToJSON();
		// The file is overwritten, not appended to.
		using (StreamWriter s = new StreamWriter(FilePaths.QuestSystemPath))
		{
			s.Write(json);
		}
	}

	public string ToJSON()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		foreach(QuestItem item in m_questList)
		{
			JSONObject js = new JSONObject(JSONObject.Type.OBJECT);
			// The id and both flags are stored as strings, and FromJSON parses them back.
			js.AddField("id",item.UniqueID.ToString());
			js.AddField("title",item.m_title);
			js.AddField("description",item.m_description);
			js.AddField("currentValue",item.m_currentValueKey);
			js.AddField("maxValue",item.m_maxValueKey);
			js.AddField("useVars",item.m_useVariables.ToString());
			js.AddField("hasMax",item.m_hasMaximum.ToString());
			
			// Every quest is added under the same "quest" key; FromJSON reads the entries back by
			// position.
			json.AddField("quest",js);
		}
		
		return json.Print(true);
	}
	
	/// <summary>
	/// Appends to the existing list without clearing it; returns false when the root is not a JSON
	/// object.
	/// </summary>
	public bool FromJSON(string json)
	{
		JSONObject js = new JSONObject(json);
		if(js.type == JSONObject.Type.OBJECT)
		{
			for(int i = 0; i < js.list.Count; i++)
			{
				JSONObject c = js.list[i];
				
				//stupid c#! can't use ternary with implicit bool conversion
				string id = ((bool)c["id"]) ? c["id"].str : string.Empty,
						title = ((bool)c["title"]) ? c["title"].str : string.Empty,
						desc = (bool)c["description"] ? c["description"].str : string.Empty,
						csKey = (bool)c["currentValue"] ? c["currentValue"].str : string.Empty,
						maxKey = (bool)c["maxValue"] ? c["maxValue"].str : string.Empty,
						useVars = (bool)c["useVars"] ? c["useVars"].str : string.Empty,
						hasMax = (bool)c["hasMax"] ? c["hasMax"].str : string.Empty;
						
				// Fallbacks: id 0, useVars true and hasMax false, the same flags that AddQuest
				// gives new quests.
				int id2 = StringUtils.StringToInteger(id, 0);
				bool useV = StringUtils.StringToBool(useVars, true),
				hasM = StringUtils.StringToBool(hasMax, false);
				
				QuestItem newQuestItem = new QuestItem(id2, title, desc, csKey, maxKey, useV, hasM);
				m_questList.Add(newQuestItem);
			}
			return true;
		}
		return false;
	}
}
