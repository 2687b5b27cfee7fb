/*
 * Resolves the names in m_componentNameList to the types of MonoBehaviours on the same game
 * object. It then answers whether a queried type is exempt. EnsureInit builds the type list once,
 * either from Start or lazily from the first query, so queries work even before Start.
 * GetComponentNames lists the attached types in namespace-qualified form.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class OptimizeComponentExemption : MonoBehaviour
{
	public bool ExemptRenderers { get { return m_exemptRenderers; } }

	public bool m_exemptRenderers = false;

	public List<string> m_componentNameList;
	public List<int> m_componentIdxList;

	private List<Type> m_exemptComponentTypes;

	private bool m_init = false;

	private void Start()
	{
		EnsureInit();
	}

	public void EnsureInit()
	{
		if (m_init) return; 
		// The flag is set before building, so a second call never rebuilds, even if this pass
		// throws.
		m_init = true;

		m_exemptComponentTypes = new List<Type>();
        MonoBehaviour[] cmps = GetComponents<MonoBehaviour>();

		for (int i = 0; i < m_componentNameList.Count; i++)
		{
            for (int j = 0; j < cmps.Length; ++j )
            {
                MonoBehaviour cmp = cmps[j];
                
                Type memberInfo = cmp.GetType();
                
                // A name matches either the short or the namespace-qualified type name.
                if (m_componentNameList[i] == memberInfo.Name || m_componentNameList[i] == memberInfo.FullName)
                {
                    if(!m_exemptComponentTypes.Contains(memberInfo))
                    {
                        m_exemptComponentTypes.Add(memberInfo);
                        // Stops at the first new match, so each listed name adds at most one type.
                        break;
                    }
                }
            }
		}
	}

	public bool TypeIsExempt<T>() where T : UnityEngine.Component
	{
		return TypeIsExempt(typeof(T));
	}

	public bool ComponentIsExempt( MonoBehaviour cmp )
	{
		return TypeIsExempt(cmp.GetType());
	}

	private bool TypeIsExempt(Type t)
	{
		EnsureInit();

		if (m_exemptComponentTypes == null) return false;

		for (int i = 0; i < m_exemptComponentTypes.Count; i++)
		{
			// The check runs from the queried type toward the exempt type. Querying a base type,
			// such as MonoBehaviour, returns true if any exempt type derives from it.
			if (t.IsAssignableFrom(m_exemptComponentTypes[i]))
			{
				return true;
			}
		}

		return false;
	}

    public string[] GetComponentNames()
    {
        MonoBehaviour[] cmps = GetComponents<MonoBehaviour>();
        string[] list = new string[cmps.Length];
        for (int i = 0; i < cmps.Length; ++i )
        {
            MonoBehaviour c = cmps[i];
            // ToString yields the namespace-qualified name, one of the two forms EnsureInit
            // accepts.
            list[i] = c.GetType().ToString();
        }
        return list;
    }
}
