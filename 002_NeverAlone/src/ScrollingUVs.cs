using UnityEngine;

/// <summary>
/// Scrolls the main texture of the renderer's material by uvAnimationRate (UV units per second).
/// </summary>
public class ScrollingUVs : MonoBehaviour
{
	public Vector2 uvAnimationRate = new Vector2(1.0f, 0.0f);
	public string textureName = "_MainTex";

	private Vector2 m_uvOffset = Vector2.zero;

	void LateUpdate()
	{
		Renderer r = GetComponent<Renderer>();
		if (r == null || !r.enabled)
		{
			return;
		}
		m_uvOffset += uvAnimationRate * Time.deltaTime;
		r.material.SetTextureOffset(textureName, m_uvOffset);
	}
}
