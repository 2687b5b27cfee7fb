using UnityEngine;

/// <summary>
/// Spreads moss by raising the green channel of a splat texture and lowering red by the same
/// amount.
/// </summary>
public class GrowMoss : MonoBehaviour {
    public float m_likelihoodOfChange = 0.1f;
    public float m_increasePerFrame = 0.1f;
    public float m_thresholdOfChange = 0.6f;
    public float m_updateInterval = 0.1f;

    public Texture2D m_splatTexture;
    public Texture2D m_splatTexturePrototype;

    private Color[] m_colourMap;
    private int m_width, m_height;

    private float m_timeSinceLastChange;

	// Create a copy of the texture that the script will write to
	void Start()
	{
        if (m_splatTexture != null && m_splatTexturePrototype != null)
        {
            // The prototype is copied into the working texture so play never alters the prototype
            // asset; both must be readable.
            m_colourMap = m_splatTexturePrototype.GetPixels();
            m_splatTexture.SetPixels(m_colourMap);
            m_splatTexture.Apply();
        }
	}

	// Update the texture based on rules
    // You could replace the method of changing the texture by just editing the main texture.
	void Update() 
	{
        if (m_splatTexture == null)
            return;

        m_timeSinceLastChange += Time.deltaTime;

        if (m_timeSinceLastChange > m_updateInterval)
        {
            m_colourMap = m_splatTexture.GetPixels();
            m_height = m_splatTexture.height;
            m_width = m_splatTexture.width;

            // Stops one row short because each pixel reads row y + 1 as its neighbour; the last
            // row has none.
            for (int y = 0; y < m_height - 1; ++y)
            {
                for (int x = 0; x < m_width; ++x)
                {
                    // Writes go into the same array being read, so growth set earlier in a pass
                    // can affect later pixels in that pass.
                    CheckAndChange(x, y);
                }
            }
            m_splatTexture.SetPixels(m_colourMap);
            m_splatTexture.Apply();

            m_timeSinceLastChange = 0.0f;
        }
	}
    
    // Simple button function
    void OnGUI()
    {
        if (GUILayout.Button("Restart"))
        {
            ResetTexture();
        }
    }

    // Modified indexing function to give seamless overlap
    // This function only rolls over in the X direction as the texture shouldn't be tilable in the Y direction
    // anywhere there is currently complete moss.
    private int GetIndex(int x, int y)
    {
        if (x < 0)
        {
            // Only x wraps, by a single step, so x = -1 becomes m_width - 1.
            x = m_width - 1;
        }
        else if (x >= m_width)
        {
            x = 0;
        }

        // Flips y: Unity pixel arrays start at the bottom row, so y = 0 is the top row here.
        return ((m_height - y - 1) * m_width + x);
    }

    // Check the texture once
    private void CheckAndChange(int x, int y)
    {
        float g = m_colourMap[GetIndex(x, y)].g;
        
        // Fully mossy pixels are left alone; green may overshoot 1 by up to one increment.
        if (g >= 1.0f)
            return;

        if (g > 0.0f)
        {
            m_colourMap[GetIndex(x, y)].g += m_increasePerFrame;
            m_colourMap[GetIndex(x, y)].r -= m_increasePerFrame;
        }
        else if (Random.value < m_likelihoodOfChange)
        {
            float left = m_colourMap[GetIndex(x - 1, y + 1)].g;
            float top = m_colourMap[GetIndex(x, y + 1)].g;
            float right = m_colourMap[GetIndex(x + 1, y + 1)].g;

            // A bare pixel sprouts only when a neighbour in the row below is above the threshold,
            // so moss spreads from there upward.
            if (left > m_thresholdOfChange || top > m_thresholdOfChange || right > m_thresholdOfChange)
            {
                m_colourMap[GetIndex(x, y)].g = m_increasePerFrame;
                m_colourMap[GetIndex(x, y)].r -= m_increasePerFrame;
            }
        }
    }

    private void ResetTexture()
    {
        m_colourMap = m_splatTexturePrototype.GetPixels();
        m_splatTexture.SetPixels(m_colourMap);
        m_splatTexture.Apply();
    }
}
