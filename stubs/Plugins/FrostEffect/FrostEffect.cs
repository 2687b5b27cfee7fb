// Stand-in for the frost image effect on the game's camera: FrostAmount (0 to 1) is how far the
// frost has crept over the screen; SaveOffset(true) keeps the present amount as the offset that
// the frost is scaled from, SaveOffset(false) drops it. Nothing is drawn.
using UnityEngine;

public class FrostEffect : MonoBehaviour
{
    public float FrostAmount;
    float m_offset;

    public void SaveOffset(bool saveOffset)
    {
        m_offset = saveOffset ? FrostAmount : 0f;
    }
}
