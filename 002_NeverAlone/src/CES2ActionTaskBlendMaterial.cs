/*
 * Drives a float parameter and a colour's alpha on a renderer's material along two curves over
 * m_duration. DoWork checks its inputs and starts the timer. Each frame, DoUpdate samples both
 * curves at the timer's elapsed percentage and writes the results through GetMaterial and
 * SetParameters. The action completes once the duration has run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CES2ActionTaskBlendMaterial : CESActionTask
{
	public enum MaterialAccessType
	{
		Shared,
		Instanced
	}
	
	public GameObject m_materialObject;
	public string m_floatParamName = "_Blend";
	public string m_colorParamName = "_TintColor";
	/// <summary>
	/// Both default curves rise linearly from 0 at time 0 to 1 at time 1.
	/// </summary>
	public AnimationCurve m_floatCurve = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);
	public AnimationCurve m_alphaCurve = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);
	public bool m_applyToChildren = false;
	/// <summary>
	/// Instanced uses Renderer.material, which gives the renderer its own copy. Shared edits
	/// Renderer.sharedMaterial, which changes every renderer that uses that material asset.
	/// </summary>
	public MaterialAccessType m_materialAccess = MaterialAccessType.Instanced;
	public float m_duration;
	
	private GameObject m_theSubject;
	private Timer m_timer = new Timer();

	public override ActionTaskType GetTaskType () { return ActionTaskType.ModifyMaterial; }
	public override string GetTaskIconPath() { return "Assets/Gizmos/CES/ces_action_mat_blend.png"; }
	public static string GetCategorizedType () { return CES2Object.GetTaskCategoryName(CESTaskCategory.Effects) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.ModifyMaterial); } 
	
	public override void AddReferences (CES2Object theObject, ref List<CESReferenceObject> referenceList)
	{
		m_materialObject = theObject.ValidateCESMapping("m_materialObject", m_materialObject);
		if (m_materialObject)
		{
			referenceList.Add(new CESReferenceObject(m_materialObject, CESObjectType.Action));
		}
	}
	
	public override void Init (CES2Action parent)
	{
		base.Init(parent);

		if (m_parent.m_subjectType == CESSubjectType.Other)
		{
			m_theSubject = m_materialObject;
		}
		else
		{
			m_theSubject = PlayerManager.GetPlayer(m_parent.m_subjectType);
		}
	}
	
	public override void DoWork ()
	{
		// With no subject, no float curve or a non-positive duration, the action completes
		// immediately without touching any material.
		if (m_theSubject == null || m_floatCurve == null)
		{
			m_parent.ActionCompleted = true;
			return;
		}
		
		if (m_duration <= 0.0f)
		{
			m_parent.ActionCompleted = true;
			return;
		}
		
		m_timer.StartTiming(); 
	}
	
	public override void DoUpdate ()
	{
		base.DoUpdate ();

		if (m_timer.IsTiming())
		{
			float fValue = m_floatCurve.Evaluate(m_timer.GetElapsedPercentage(m_duration));
			float alpha = m_alphaCurve.Evaluate(m_timer.GetElapsedPercentage(m_duration));
			
			if (m_applyToChildren)
			{
				// GetComponentsInChildren includes the subject's own renderer as well as those of
				// its descendants, and it is queried again every frame.
				var renderers = m_theSubject.GetComponentsInChildren<Renderer>();
				
				for (int i = 0; i < renderers.Length; ++i)
				{
					SetParameters(GetMaterial(renderers[i], m_materialAccess), alpha, fValue);
				}
			}
			else
			{
				SetParameters(GetMaterial(m_theSubject.GetComponent<Renderer>(), m_materialAccess), alpha, fValue);
			}
			
			if (m_timer.IsRunElapsed(m_duration))
			{
				m_timer.StopTiming();
				m_parent.ActionCompleted = true;
			}
		}
	}
	
	private void SetParameters(Material mat, float alpha, float fValue)
	{
		if (mat == null)
		{
			return;
		}

		// An empty name skips that parameter, so either the float or the alpha can be left
		// untouched.
		if (m_floatParamName.Length > 0)
		{
			mat.SetFloat(m_floatParamName, fValue);
		}
		
		if (m_colorParamName.Length > 0)
		{
			// Only the alpha changes; the existing red, green and blue values are read back and
			// kept.
			Color col = mat.GetColor(m_colorParamName);
			mat.SetColor(m_colorParamName, new Color(col.r, col.g, col.b, alpha));
		}
	}

	/// <summary>
	/// The bar is reported for as long as the parent is activated, whether or not the blend has
	/// finished.
	/// </summary>
	public override bool UsesProgressBar () { return m_parent.IsActivated; }
	public override float ProgressBarPct { get { return m_timer.GetElapsedPercentage(m_duration); } }

	private static Material GetMaterial(Renderer r, MaterialAccessType materialAccessType)
	{
		Material m = null;
		// A null renderer, for example on a subject that has none when children are not used,
		// gives null, and SetParameters ignores null.
		if (r != null)
		{
			switch(materialAccessType)
			{
				case MaterialAccessType.Shared:
					m = r.sharedMaterial;
					break;
				case MaterialAccessType.Instanced:
					m = r.material;
					break;
				default:
					throw new NotImplementedException(materialAccessType.ToString());
			}
		}
		
		return m;
	}
}
