using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>The lowest level of a scene object to be manipulated - quick access to common functions and chapter objects</summary>
public class SceneObject : MonoBehaviour
{
	private bool	m_updatedOnce = false;
	
	// Use this for initialization
	void Start()
	{

	}
	
	/// <summary>
	/// FirstUpdate runs on the first Update, after every Start, so other objects are initialised.
	/// Overrides must call base.Update or FirstUpdate never runs.
	/// </summary>
	public virtual void Update()
	{
		if (m_updatedOnce == false)
		{
			FirstUpdate();
		
			m_updatedOnce = true;
		}
	}
	
	public virtual void FirstUpdate() {}
	
	// Static helper functions

	public static void CopyPositionsAndRotations(GameObject src, GameObject dest)
	{
		// A leaf is copied too; only the walk below it stops.
		dest.transform.position = src.transform.position;
		dest.transform.rotation = src.transform.rotation;

		if(src.transform.childCount == 0)
			return;
	
		if(dest.transform.childCount == 0)
			return;	

		// Children are matched by index. Extra children on either side are ignored, and exceptions
		// are swallowed per child.
		for(int i = 0; i <src.transform.childCount; i++)
		{
			try 
			{
				if (i >= dest.transform.childCount)
					continue;
				if ((src.transform.GetChild(i) != null) && (dest.transform.GetChild(i) != null))
					CopyPositionsAndRotations(src.transform.GetChild(i).gameObject, dest.transform.GetChild(i).gameObject);
			}
			catch(Exception)
			{
			}
		}
	}
	
	public static void GetAllRootLevelTransforms(ref List<Transform> rootTransforms)
	{
		// FindObjectsOfType returns only active objects. The list is appended to, not cleared, and
		// must not be null.
		foreach(Transform t in UnityEngine.Object.FindObjectsOfType(typeof(Transform)))
		{
			if (t.parent == null)
			{
				rootTransforms.Add(t);
			}		
		}		
	}
}
