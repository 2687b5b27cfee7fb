using UnityEngine;

/// <summary>
/// Interfaces with GameSystem and handles logic for various tracked events.
/// </summary>
public class QuestItem
{
    private int m_id;
    public int UniqueID { get { return m_id; } }
    public string m_title; // May be used for notification and a quest log
    public string m_description;

    // QuestItem relies heavily on variable tracking in order to query for quest progress
    public string m_currentValueKey; // Maybe public interface functions can be used instead.
    public string m_maxValueKey;

    public bool m_hasMaximum = false;
    public bool m_useVariables = true;

    /// <summary>
    /// -1 means the key was not found or there was no VariableDatabase.
    /// </summary>
    public int m_currentValueIdx = -1;
    public int m_maxValueIdx = -1;

    public QuestItem(int id, string title, string description, string curKey, string maxKey, bool useVars=true, bool hasMax=false)
    {
        m_id = id;
        m_title = title;
        m_description = description;
        m_currentValueKey = curKey;
        m_maxValueKey = maxKey;
        m_useVariables = useVars;
        m_hasMaximum = hasMax;

        VariableDatabase db = Game.Acquire<VariableDatabase>();
        if(db != null)
        {
            string[] keys = new string[db.Count];
            // The stored indices are positions in this key list at construction. They stay valid
            // only while the database keeps the same key order.
            int count = db.GetKeys(out keys);
            int found = 0;
            for (int i = 0; i < count; ++i)
            {
                // Get index for current
                if(keys[i] == m_currentValueKey)
                {
                    m_currentValueIdx = i;
                    found++;
                }
                if(keys[i] == m_maxValueKey)
                {
                    m_maxValueIdx = i;
                    found++;
                }
                // The search stops after two hits. If the current key and the max key are the same
                // string, that one key gives both hits.
                if (found >= 2)
                    break;
            }
        }
    }
}
