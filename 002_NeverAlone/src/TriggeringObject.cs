using UnityEngine;
 
/// <summary>
/// This class keeps an object positioned relative to a triggering proxy,
/// preserving the offset cached from the proxy.
/// </summary>
public class TriggeringObject : MonoBehaviour
{
#region Members
	[SerializeField]
	private Transform m_triggeringProxy;
	
	private Vector3 m_proxyOffset;
#endregion
	
	// Use this for initialization
	void Start ()
	{
		if (m_triggeringProxy == null)
		{
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (m_triggeringProxy == null)
		{
			return;
		}
		
		Vector3 newPosition = m_triggeringProxy.position;
		newPosition += m_proxyOffset;
		// Position only; rotation is not copied from the proxy.
		transform.position = newPosition;
	}
	
	public void CacheProxyOffset()
	{
		// Must be called after Proxy is set, or it throws; the offset stays zero until then.
		m_proxyOffset = transform.position - m_triggeringProxy.position;
	}
	
	public Transform Proxy
	{
		get { return m_triggeringProxy; }
		set { m_triggeringProxy = value; }
	}
}
