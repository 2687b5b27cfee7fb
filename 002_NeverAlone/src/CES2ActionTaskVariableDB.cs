/*
 * Writes one int, float or string value under m_varKey into the VariableDatabase, either replacing
 * the stored value or, for numbers, adding to it. DoWork does this once and always marks the
 * action complete, even when it skips the write because no GamestateManager instance exists or the
 * parent system is inactive.
 */
using UnityEngine;


/// <summary>
/// Set a value in the Variable DB.
/// </summary>
public class CES2ActionTaskVariableDB : CESActionTask
{
	public	string				m_varKey;
	public	VarType				m_varType;
	public	bool				m_varIncrement;
	public	int					m_varIntVal;
	public	float				m_varFloatVal;
	public	string				m_varStringVal;
	
	private	VariableDatabase	m_varDB;

	/// <summary>
	/// Subscribable properties.
	/// </summary>
    public int m_originalInt;
    public float m_originalFloat;


	public override ActionTaskType GetTaskType()
	{
		return ActionTaskType.SetVariableDB;
	}
	
	public override string GetTaskIconPath()
	{
		return "Assets/Gizmos/CES/ces_action_tempvar.png";
	}

	public static string GetCategorizedType()
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.Miscellaneous) + "/" 
			+ CES2Action.GetTaskTypeName(ActionTaskType.SetVariableDB);
	}

	public override void MapSubscriptions()
	{
		if (m_parent != null && m_parent.SubscriptionPackageList != null)
		{
			m_parent.SubscriptionPackageList.Add(new SubscriptionPackage2("Value", UpdateValue));
		}
	}

	/// <summary>
	/// The published value is routed by type. The integer path works on a float copy and rounds
	/// back, so 2.6 becomes 3. String variables ignore it.
	/// </summary>
	public void UpdateValue(float theValue, PublisherUpdateMethod method)
	{
		if (m_varType == VarType.Integer)
		{
            float workValue = m_varIntVal;
            m_parent.UpdateSubscriptionValue(ref workValue, m_originalInt, theValue, method);
            m_varIntVal = Mathf.RoundToInt(workValue);
		}
		else if (m_varType == VarType.Float)
		{
            m_parent.UpdateSubscriptionValue(ref m_varFloatVal, m_originalFloat, theValue, method);
		}
	}


	public override void Init(CES2Action parent)
	{
		base.Init(parent);

        if (m_varType == VarType.Integer)
        {
            m_originalInt = m_varIntVal;
        }
        else if (m_varType == VarType.Float)
        {
            m_originalFloat = m_varFloatVal;
        }

		AcquireVarDB();
	}

	private void AcquireVarDB()
	{
		m_varDB = Game.Acquire<VariableDatabase>();
	}
	
	public override void DoWork()
	{
		if (GameObjectSingleton<GamestateManager>.Instance && m_parent.IsSystemActive)
		{
            if (m_varDB == null)
            {
                // Acquired again here when Init found none.
                AcquireVarDB();
            }

			// Subscriptions refresh before the switch, so a published Value lands in this write.
			m_parent.UpdateSubscriptions();

			switch (m_varType)
			{
				case VarType.Integer:
					// Increment adds the value to the stored number; the string type has no
					// increment path and always overwrites.
					if (m_varIncrement)
					{
						m_varDB.IncrementInt(m_varKey, m_varIntVal);
					}
					else
					{
						m_varDB.SetInt(m_varKey, m_varIntVal, false);
					}
					break;
				case VarType.Float:
					if (m_varIncrement)
					{
						m_varDB.IncrementFloat(m_varKey, m_varFloatVal);
					}
					else
					{
						m_varDB.SetFloat(m_varKey, m_varFloatVal, false);
					}
					break;
				case VarType.String:
					m_varDB.Set(m_varKey, m_varStringVal, false);
					break;
			}
		}
		
		m_parent.ActionCompleted = true;
	}
}
