/*
 * MonoBehaviour holders that each keep one CES2Object as the subject being edited, along with its
 * owning CauseAndEffectSystem, a common type and a marquee selection list. Every subclass
 * overrides SubjectObject with the same access to m_subjectObject, so the subclasses differ only
 * by type. Lookups by ID go to the system, except in the publisher holder, which asks the formula
 * currently being edited instead. A separate component stores one serialized formula.
 */
using UnityEngine;
using System.Collections.Generic;

public class CESObjectHolder : MonoBehaviour
{
	[SerializeField]
	public CES2Object m_subjectObject;
	
	public virtual CES2Object SubjectObject
	{
		get	{ return m_subjectObject; }
		set { m_subjectObject = value; }
	}
	
	public CESObjectType CommonType { get; set; }
	public CauseAndEffectSystem System { get; set; }
	public List< CES2Object > MarqueeSelections { get; set; }
	
	/// <summary>
	/// System must be set before this is called, because calling a method on a null System throws.
	/// </summary>
	public virtual CES2Object GetSubscriptionFromID( int id )
	{
		return System.FindObjectByID( id );
	}

}

public class CESEventHolder : CESObjectHolder
{
	public override CES2Object SubjectObject
	{
		get	{ return m_subjectObject; }
		set { m_subjectObject = value; }
	}
}

public class CESActionHolder : CESObjectHolder
{
	public override CES2Object SubjectObject
	{
		get	{ return m_subjectObject; }
		set { m_subjectObject = value; }
	}
}

public class CESConditionHolder : CESObjectHolder
{
	public override CES2Object SubjectObject
	{
		get	{ return m_subjectObject; }
		set { m_subjectObject = value; }
	}
}

public class CESTerminatorHolder : CESObjectHolder
{
	public override CES2Object SubjectObject
	{
		get	{ return m_subjectObject; }
		set { m_subjectObject = value; }
	}
}


public class CESPublisherHolder : CESObjectHolder
{
	public bool EditingFormulaMode
	{
		// This is true exactly while CurrentEditingFormula is non-null, so setting it to null
		// leaves formula mode.
		get	{ return CurrentEditingFormula != null; }
	}
	
	public CES2Formula CurrentEditingFormula { get; set; }
	
	public override CES2Object SubjectObject
	{
		get	{ return m_subjectObject; }
		set { m_subjectObject = value; }
	}
	
	public override CES2Object GetSubscriptionFromID( int id )
	{
		// Formula mode takes precedence, so IDs are resolved against the edited formula's
		// publishers and not against the whole system.
		if( EditingFormulaMode )
		{
			return CurrentEditingFormula.FindPublisherFromID( id );
		}
		return base.GetSubscriptionFromID( id );
	}
}

public class CESFormulaHolder : CESObjectHolder
{
	public override CES2Object SubjectObject
	{
		get	{ return m_subjectObject; }
		set { m_subjectObject = value; }
	}
}

public class CESSubSystemHolder : CESObjectHolder
{
	public override CES2Object SubjectObject
	{
		get	{ return m_subjectObject; }
		set { m_subjectObject = value; }
	}
}

public class CESSerializedFormula : MonoBehaviour
{
	[SerializeField] private CES2Formula m_formula;
	
	public CES2Formula TheFormula
	{
		get	{ return m_formula; }
		set { m_formula = value; }
	}
}
