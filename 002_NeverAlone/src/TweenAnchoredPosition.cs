using UnityEngine;

/// <summary>
/// Slides a widget vertically by moving its top and bottom anchor offsets together, from "from" to
/// "to" pixels above where they were when the tween woke, so the widget keeps its height.
/// </summary>
public class TweenAnchoredPosition : UITweener
{
	public float from = 0f;
	public float to = 0f;

	UIRect m_rect;
	int m_topStart;
	int m_bottomStart;

	void Awake()
	{
		m_rect = GetComponent<UIRect>();
		if (m_rect != null)
		{
			m_topStart = m_rect.topAnchor.absolute;
			m_bottomStart = m_rect.bottomAnchor.absolute;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		if (m_rect == null)
		{
			return;
		}

		int offset = Mathf.RoundToInt(Mathf.Lerp(from, to, factor));
		m_rect.topAnchor.absolute = m_topStart + offset;
		m_rect.bottomAnchor.absolute = m_bottomStart + offset;
	}
}
