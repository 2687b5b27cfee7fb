using UnityEngine;

/// <summary>
/// A slider target that sets the alpha of the colour of every renderer's material under it (the
/// "_Color" or "_TintColor" property).
/// </summary>
public class AlphaMorpher : Morpher
{
	public float m_Percentage = 1.0f;

	protected Renderer[] m_renderers;

	protected virtual void Awake()
	{
		m_renderers = GetComponentsInChildren<Renderer>(true);
	}

	public override void SetSliderValue(float _value)
	{
		m_Percentage = Mathf.Clamp(_value, 0.0f, 1.0f);
		if (m_renderers == null)
		{
			return;
		}
		foreach (Renderer r in m_renderers)
		{
			if (r == null)
			{
				continue;
			}
			Material mat = r.material;
			string property = mat.HasProperty("_TintColor") ? "_TintColor" : "_Color";
			Color c = mat.GetColor(property);
			c.a = m_Percentage;
			mat.SetColor(property, c);
		}
	}

	public override float GetSliderValue()
	{
		return m_Percentage;
	}
}
