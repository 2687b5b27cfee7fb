using UnityEngine;

/// <summary>
/// Follows a transform as if parented to it, without being in its hierarchy: the pose relative
/// to Parent at the moment Parent is set is kept each frame. A lost parent leaves the object where
/// it is.
/// </summary>
public class PseudoChildTransform : MonoBehaviour
{
	private Transform m_parent;
	private Vector3 m_localPosition;
	private Quaternion m_localRotation;

	public Transform Parent
	{
		get { return m_parent; }
		set
		{
			m_parent = value;
			if (m_parent != null)
			{
				m_localPosition = m_parent.InverseTransformPoint(transform.position);
				m_localRotation = Quaternion.Inverse(m_parent.rotation) * transform.rotation;
			}
		}
	}

	void LateUpdate()
	{
		if (m_parent == null)
		{
			return;
		}
		transform.position = m_parent.TransformPoint(m_localPosition);
		transform.rotation = m_parent.rotation * m_localRotation;
	}
}
