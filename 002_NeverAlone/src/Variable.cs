/*
 * A tagged value holding an integer, float or string: m_type selects which backing field is live,
 * and the getters convert between the types on read. VarChangedEvent carries a key plus old and
 * new values, and only the pair matching its type is meaningful.
 */
using System;
using Object = UnityEngine.Object;

public class Variable {
    /// <summary>
    /// Stays Invalid until a Set call or factory method assigns a type; Set(string) treats Invalid
    /// the same as String.
    /// </summary>
    private VarType		    m_type 	            = VarType.Invalid;

    private VarFlag		    m_flag;

    private int 		    m_valInt;
    private float		    m_valFloat;
    private string		    m_valString;

    private bool    	    m_editTimeVariable;

    public Variable() { }

    /// <summary>
    /// Copies through the public getters, so copying an Integer 5 also sets m_valFloat to 5 and
    /// m_valString to "5" in the copy. Reads stay the same because the type is copied too. The flag
    /// and the edit-time marker are copied as well.
    /// </summary>
    public Variable(Variable srcVar)
    {
        m_type = srcVar.Type;
        m_flag = srcVar.Flag;
        m_editTimeVariable = srcVar.EditTimeVar;
        m_valInt = srcVar.Integer;
        m_valFloat = srcVar.Float;
        m_valString = srcVar.String;
    }

    public static Variable NewInt(int obj, bool editMode = false)
    {
        Variable final = new Variable();
        final.m_type = VarType.Integer;
        final.m_editTimeVariable = editMode;

        final.Set(obj);

        return final;
    }

    public static Variable NewFloat(float obj, bool editMode = false)
    {
        Variable final = new Variable();

        final.m_type = VarType.Float;
        final.m_editTimeVariable = editMode;

        final.Set(obj);

        return final;
    }

    public static Variable NewString(string obj, bool editMode = false)
    {
        Variable final = new Variable();

        final.m_type = VarType.String;
        final.m_editTimeVariable = editMode;

        final.Set(obj);

        return final;
    }

    /// <summary>
    /// A Float value is truncated toward zero, so 2.9 gives 2 and -2.9 gives -2. A String or
    /// Invalid variable gives 0 without any parsing.
    /// </summary>
    public int Integer {
        get {
            switch (m_type)
            {
                case VarType.Integer:
                    return m_valInt;
                case VarType.Float:
                    return (int) m_valFloat;
            }
            return 0;
        }
    }

    public float Float
    {
        get
        {
            switch (m_type)
            {
                case VarType.Integer:
                    return (float) m_valInt;
                case VarType.Float:
                    return m_valFloat;
            }
            return 0.0f;
        }
    }

    /// <summary>
    /// Numbers are formatted with ToString in the current culture. For String or Invalid it returns
    /// m_valString, which is null if never set.
    /// </summary>
    public string String
    {
        get
        {
            switch (m_type)
            {
                case VarType.Integer:
                    return m_valInt.ToString();
                case VarType.Float:
                    return m_valFloat.ToString();
            }
            return m_valString;
        }
    }

    public VarType Type { get { return m_type; } }

    public bool EditTimeVar { get { return m_editTimeVariable; } }

    public VarFlag Flag { get { return m_flag; } set { m_flag = value; } }

    /// <summary>
    /// Both numeric setters switch the type, so the same variable can change from one type to
    /// another.
    /// </summary>
    public void Set(int val)
    {
        m_type = VarType.Integer;
        m_valInt = val;
    }

    public void Set(float val)
    {
        m_type = VarType.Float;
        m_valFloat = val;
    }


    /// <summary>
    /// Unlike the numeric setters, a string keeps an existing Integer or Float type and is
    /// converted through StringUtils. Only a String or Invalid variable stores the text itself.
    /// </summary>
    public void Set(string val)
    {
    	if(m_type == VarType.String || m_type == VarType.Invalid){
    		m_type = VarType.String;
    		m_valString = val;
    	}else if(m_type == VarType.Integer){
    		m_valInt = StringUtils.StringToInteger(val);
    	}else if(m_type == VarType.Float){
    		m_valFloat = StringUtils.StringToFloat(val);
    	}
    }
}

public struct VarChangedEvent
{
    public string   key;

    public VarType type;

    public int      oldIntVal;
    public int      newIntVal;

    public float    oldFloatVal;
    public float    newFloatVal;

    public string   oldStringVal;
    public string   newStringVal;

    /// <summary>
    /// A struct constructor must assign every field, so all old and new values start at zero or
    /// null. Callers then fill only the pair that matches the type.
    /// </summary>
    public VarChangedEvent(string key, VarType type)
    {
        this.key = key;
        this.type = type;

        this.oldIntVal = 0;
        this.newIntVal = 0;
        this.oldFloatVal = 0.0f;
        this.newFloatVal = 0.0f;
        this.oldStringVal = null;
        this.newStringVal = null;
    }
}
