/*
 * Maps a strength through an optional curve, or returns the strength unchanged when no curve is
 * set.
 */
using UnityEngine;

public class AlphaLimiter : MonoBehaviour {

	public AnimationCurve m_strengthToAlphaCurve;

    public float StrengthToAlpha(float strength)
    {
        if (m_strengthToAlphaCurve == null)
        {
            return strength;
        }

        return m_strengthToAlphaCurve.Evaluate(strength);
    }
}
