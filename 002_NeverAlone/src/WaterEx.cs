using UnityEngine;

/// <summary>
/// The water surface's script: its waves move at the material's wave speed times the scale that a
/// WaterMorpher sets.
/// </summary>
public class WaterEx : MonoBehaviour
{
	public float m_waveSpeed = 1.0f;

	public void SetWaveSpeedScale(float scale)
	{
		Renderer r = GetComponent<Renderer>();
		if (r != null)
		{
			r.sharedMaterial.SetFloat("_WaveSpeed", m_waveSpeed * scale);
		}
	}
}
