using UnityEngine;

/// <summary>
/// Cross-fades between consecutive objects of m_dataObjects: the current and the next object are
/// shown, every other one is hidden, and the blend sets the next object's alpha to the amount and
/// the current one's to the rest.
/// </summary>
public class GameObjectTransitionObject : MultistepKeyframeCurve<GameObject>, IMultistepKeyframeGameObject<GameObject>
{
	private GameObject m_current;
	private GameObject m_next;

	public override void SetNextObject(GameObject obj)
	{
		m_current = m_next;
		m_next = obj;
		ShowOnly();
	}

	public override void SetPrevObject(GameObject obj)
	{
		m_next = m_current;
		m_current = obj;
		ShowOnly();
	}

	public override void Blend(float amount)
	{
		amount = Mathf.Clamp(amount, 0.0f, 1.0f);
		SetAlpha(m_current, 1.0f - amount);
		SetAlpha(m_next, amount);
	}

	private void ShowOnly()
	{
		foreach (GameObject go in m_dataObjects)
		{
			if (go != null)
			{
				go.SetActive(go == m_current || go == m_next);
			}
		}
	}

	private static void SetAlpha(GameObject go, float alpha)
	{
		if (go == null)
		{
			return;
		}
		foreach (Renderer r in go.GetComponentsInChildren<Renderer>())
		{
			Color c = r.material.color;
			c.a = alpha;
			r.material.color = c;
		}
	}
}
