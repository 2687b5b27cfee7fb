using System;
using UnityEngine;

public class MonoBehaviourProxy : MonoBehaviour {
	private IMonoBehaviourProxy m_proxiedObject;

	/// <summary>
	/// Makes a fresh GameObject that holds only this proxy. Returns null if the object could not be
	/// made.
	/// </summary>
	public static MonoBehaviourProxy Create() {
		GameObject proxyObj = new GameObject( "MonoBehaviourProxy" );

		if( proxyObj ) {
			return proxyObj.AddComponent< MonoBehaviourProxy >();
		}

		return null;
	}

	public static void Destroy( MonoBehaviourProxy proxy ) {
		// Removes the whole host GameObject, not just the component.
		UnityEngine.Object.Destroy( proxy.gameObject );
	}

	public void SetObject( IMonoBehaviourProxy obj ) {
		m_proxiedObject = obj;
	}

	void OnGUI() {
		if( m_proxiedObject != null ) {
			m_proxiedObject.OnGUIProxy();
		}
	}
}
