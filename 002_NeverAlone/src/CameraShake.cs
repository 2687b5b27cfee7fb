/*
 * Shakes the camera by writing random position and rotation offsets into the DynamicCamera and
 * CameraTransitionController on the same object, just before each render while a timer runs. Shake
 * picks a curve and starts the timer, and the curve turns elapsed time into an intensity. When the
 * curve's last key time passes, or Reset is called, every offset goes back to zero and the state
 * returns to idle.
 */
using UnityEngine;

/// <summary>
/// A simple camera shake component.
/// </summary>
[RequireComponent(typeof(DynamicCamera))]
[RequireComponent(typeof(CameraTransitionController))]
public class CameraShake : MonoBehaviour
{
    [SerializeField]
    public float m_shakeMax = .3f;
    [SerializeField]
    public float m_shakeSpeed = .002f;

    [SerializeField]
    public AnimationCurve m_shakeAmount;
    [SerializeField]
    public bool m_showShakeButton = false;

    /// <summary>
    /// The curve for the current shake; null while idle.
    /// </summary>
    private AnimationCurve m_shakeCurve;
    private Timer m_shakeTimer;
    /// <summary>
    /// The length of the current shake, taken from the last key's time; -1 while idle.
    /// </summary>
    private float m_shakeTimerPeriod;
    private DynamicCamera m_observedDynamicCamera;
    private CameraTransitionController m_observedCameraTransitionController;

    private bool m_shouldPopVSync = false;
    private bool m_vsyncPopped = false;

    private float m_shakeIntensity;

    public void Shake(AnimationCurve customCurve = null)
    {
        // A custom curve is used only if it has keys, and otherwise m_shakeAmount is used, which
        // must then have at least one key. Calling this during a shake restarts the timer with the
        // new curve.
        m_shakeCurve = (null != customCurve && customCurve.length > 0) ? customCurve : m_shakeAmount;
        m_shakeTimerPeriod = m_shakeCurve.keys[m_shakeCurve.length - 1].time;
        m_shakeTimer.StartTiming();
    }

    /// <summary>
    /// Stops any shake and zeroes the offsets on both components, fetching them again first.
    /// </summary>
    public void Reset()
    {
            m_shakeTimer.StopTiming();
            m_shakeTimerPeriod = -1;
            m_shakeIntensity = 0.0f;
            m_shakeCurve = null;

            m_observedDynamicCamera = gameObject.GetComponent<DynamicCamera>();
            m_observedCameraTransitionController = gameObject.GetComponent<CameraTransitionController>();

            m_observedDynamicCamera.m_shakePositionOffset = Vector3.zero;
            m_observedDynamicCamera.m_shakeRotationOffset = Vector3.zero;

            m_observedCameraTransitionController.m_shakePositionOffset = Vector3.zero;
            m_observedCameraTransitionController.m_shakeRotationOffset = Vector3.zero;            
    }

    void Awake()
    {
        m_observedDynamicCamera = gameObject.GetComponent<DynamicCamera>();
        m_observedCameraTransitionController = gameObject.GetComponent<CameraTransitionController>();

	    m_shakeTimer = new Timer();
	    m_shakeTimerPeriod = -1;
    }

    void OnDestroy()
    {
        m_observedCameraTransitionController = null;
        m_observedDynamicCamera = null;
    }

    /// <summary>
    /// Runs before each render of the camera on this object. While the game is paused, the offsets
    /// stay at whatever was last written.
    /// </summary>
    void OnPreRender()
    {
        if (GamestateManager.Instance.IsGamePaused())
            return;

        if (m_shakeTimer.IsTiming())
        {
            // The end is checked before evaluating, so the final frame writes zeros instead of a
            // last random offset.
            if (m_shakeTimer.HasElapsed(m_shakeTimerPeriod))
            {
                m_shakeTimer.StopTiming();

                m_shakeTimerPeriod = -1;
                m_shakeIntensity = 0.0f;
                m_shakeCurve = null;
                

                m_observedDynamicCamera.m_shakePositionOffset = Vector3.zero;
                m_observedDynamicCamera.m_shakeRotationOffset = Vector3.zero;

                m_observedCameraTransitionController.m_shakePositionOffset = Vector3.zero;
                m_observedCameraTransitionController.m_shakeRotationOffset = Vector3.zero;  
            }
            else
            {
                if (null != m_shakeCurve)
                {
                    m_shakeIntensity = m_shakeCurve.Evaluate(m_shakeTimer.GetElapsed());
                }

                // The position offset lies within a sphere whose radius is the intensity. Each
                // rotation axis falls in ±0.2 times the intensity, so an intensity of 0.5 gives up
                // to 0.5 units and ±0.1 per axis.
                m_observedDynamicCamera.m_shakePositionOffset = Random.insideUnitSphere * m_shakeIntensity;
                m_observedDynamicCamera.m_shakeRotationOffset = new Vector3(Random.Range(-m_shakeIntensity, m_shakeIntensity) * 0.2f, Random.Range(-m_shakeIntensity, m_shakeIntensity) * 0.2f, Random.Range(-m_shakeIntensity, m_shakeIntensity) * 0.2f);

                // Both components receive the same offsets, so the shake looks the same whichever
                // one is driving the camera.
                m_observedCameraTransitionController.m_shakePositionOffset = m_observedDynamicCamera.m_shakePositionOffset;
                m_observedCameraTransitionController.m_shakeRotationOffset = m_observedDynamicCamera.m_shakeRotationOffset;
            }
        }
    }
}
