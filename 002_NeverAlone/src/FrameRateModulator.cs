using UnityEngine;

/// <summary>
/// Creates a modulation in the framerate by forcing the game to churn
/// some cycles on each frame.
/// </summary>
public class FrameRateModulator : MonoBehaviour
{
    private int m_curFrame = 0;

    [SerializeField]
    private AnimationCurve m_framerateCurve = new AnimationCurve();

    [SerializeField] private int m_framesInCycle = 20;  // The number of frames in a single modulation cycle
    [SerializeField] private int m_insertionFrequency = 2; // How often we insert a cycle. once every X frame
    [SerializeField] private float m_maxDelay = 0.05f;

    private void Start()
    {
        m_curFrame = 0;
    }

    // Update is called once per frame
    private void Update()
    {
        // Stalls only on every m_insertionFrequency-th frame. A value of zero here throws a
        // divide-by-zero.
        if (m_curFrame % m_insertionFrequency == 0)
        {
            // The curve is sampled at 0..(framesInCycle-1)/framesInCycle. For example, frame 10 of
            // 20 samples at 0.5.
            float normalized = (float)m_curFrame / (float)m_framesInCycle;
            float delay = m_framerateCurve.Evaluate(normalized) * m_maxDelay;

            System.DateTime timeEnd = System.DateTime.Now;
            long startTicks = timeEnd.Ticks;
            long currentTicks = startTicks;

            float elapsedTime = 0.0f;

            // Churn
            while (elapsedTime <= delay)
            {
                System.DateTime timeEnd2 = System.DateTime.Now;
                currentTicks = timeEnd2.Ticks;
                System.TimeSpan ts = System.TimeSpan.FromTicks(currentTicks - startTicks);
                elapsedTime = (float)ts.TotalSeconds;
            }
        }

        // The frame counter wraps every m_framesInCycle frames, so the curve repeats.
        if( ++m_curFrame % m_framesInCycle == 0 ) m_curFrame = 0;
    }
}
