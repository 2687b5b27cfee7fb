/*
 * Compares a named entry in the VariableDatabase with either a literal or a second entry, as an
 * integer, float or string. The database is fetched in Init and fetched again on any check that
 * still lacks it. CheckConditions reads the value for m_varKey, picks the comparison operand and
 * applies the parent's comparison type. GetExtraText shows a shortened copy of the current value.
 */
using UnityEngine;

public class CES2ConditionTaskVariableDB : CESConditionTask
{
    public string m_varKey;
    public VarType m_varType = VarType.Integer;
    public int m_varIntVal = 0;
    public float m_varFloatVal = 0.0f;
    public string m_varStringVal;
    public bool m_varCompareToVar = false;
    public string m_varCompareKey;

    private VariableDatabase m_varDB = null;

    //-------------------------------------------------------------------------

    public override ConditionTaskType GetTaskType() { return ConditionTaskType.VariableDB; }
    public override string GetTaskIconPath() { return "Assets/Gizmos/CES/ces_condition_tempvar.png"; }

    public static string GetCategorizedType() { return (CES2Object.GetTaskCategoryName(CESTaskCategory.Miscellaneous) + "/" + CES2Condition.GetTaskTypeName(ConditionTaskType.VariableDB)); }

    //-------------------------------------------------------------------------

    public override void Init(CES2Condition parent)
    {
        base.Init(parent);

        // The database may not be available yet at Init, so a null result here is tolerated.
        AcquireVarDB();
    }

    private void AcquireVarDB()
    {
        m_varDB = Game.Acquire<VariableDatabase>();
    }

    public override void CheckConditions()
    {
        // Attempt to acquire VarDB if none was available during init
        if (m_varDB == null)
            AcquireVarDB();

        // If the database is still missing, the condition is false for this call and the fetch is
        // retried on the next one.
        if (m_varDB == null)
        {
            m_parent.ConditionSatisfied = false;
            return;
        }

        switch (m_varType)
        {
            case VarType.Integer:
                int intVal = m_varDB.GetIntValue(m_varKey);
                int intVal2 = m_varIntVal;
                // The second variable is used only if compare-to-variable is on, its key exists
                // and its stored type is Integer; otherwise the literal stays. With m_varKey
                // holding 5 and a literal of 3, GreaterThan holds even if m_varCompareKey names a
                // float variable.
                if (m_varCompareToVar && m_varDB.Exists(m_varCompareKey) && m_varDB.GetType(m_varCompareKey) == VarType.Integer)
                    intVal2 = m_varDB.GetIntValue(m_varCompareKey);

                switch (m_parent.m_varCompType)
                {
                    case ComparisonType.Equals: m_parent.ConditionSatisfied = (intVal == intVal2); break;
                    case ComparisonType.GreaterThan: m_parent.ConditionSatisfied = (intVal > intVal2); break;
                    case ComparisonType.LessThan: m_parent.ConditionSatisfied = (intVal < intVal2); break;
                }
                break;
            case VarType.Float:
                float floatVal = m_varDB.GetFloatValue(m_varKey);
                float floatVal2 = m_varFloatVal;
                // Floats follow the same fallback: a compare key of another type leaves
                // m_varFloatVal as the operand.
                if (m_varCompareToVar && m_varDB.Exists(m_varCompareKey) && m_varDB.GetType(m_varCompareKey) == VarType.Float)
                    floatVal2 = m_varDB.GetFloatValue(m_varCompareKey);

                switch (m_parent.m_varCompType)
                {
                    case ComparisonType.Equals: m_parent.ConditionSatisfied = (floatVal == floatVal2); break;
                    case ComparisonType.GreaterThan: m_parent.ConditionSatisfied = (floatVal > floatVal2); break;
                    case ComparisonType.LessThan: m_parent.ConditionSatisfied = (floatVal < floatVal2); break;
                }
                break;
            case VarType.String:
                string strVal = m_varDB.GetStringValue(m_varKey);
                string strVal2 = m_varStringVal;
                if (m_varCompareToVar && m_varDB.Exists(m_varCompareKey) && m_varDB.GetType(m_varCompareKey) == VarType.String)
                    strVal2 = m_varDB.GetStringValue(m_varCompareKey);

                // Strings are compared only for equality; the parent's comparison type is not
                // consulted in this branch.
                m_parent.ConditionSatisfied = (strVal == strVal2);
                break;
        }
    }

    public override bool HasExtraText() { return true; }
    public override string GetExtraText()
    {
        string extraText = string.Empty;

        // Without the database, or when the key does not exist, the text stays empty.
        if (m_varDB != null && m_varDB.Exists(m_varKey))
        {
            switch (m_varType)
            {
                case VarType.Integer:
                    int intVal = m_varDB.GetIntValue(m_varKey);
                    extraText = intVal.ToString();
                    break;
                case VarType.Float:
                    float floatVal = m_varDB.GetFloatValue(m_varKey);
                    extraText = floatVal.ToString();
                    break;
                case VarType.String:
                    extraText = m_varDB.GetStringValue(m_varKey);
                    break;
            }
        }

        // Text longer than four characters is cut to four plus an ellipsis, so 12345 becomes
        // "1234...". Text of four characters or fewer is shown whole.
        if (extraText.Length > 4)
        {
            extraText = extraText.Substring(0, 4);
            extraText += "...";
        }

        return extraText;
    }
}
