using UnityEngine;

public class CES2ActionTaskWeatherEffect : CESActionTask
{
	// ---------------------------------------------------
	public GameObject m_weatherPattern;
    public AnimationCurve m_weatherChange;
	public AnimationCurve m_weatherWindChange;
	/// <summary>
	/// Defaults to a flat zero curve so ambient audio adds nothing unless it is edited.
	/// </summary>
	public AnimationCurve m_audioIntensity = new AnimationCurve(new Keyframe(0.0f, 0.0f), new Keyframe(1.0f, 0.0f));
	
    public float m_weatherChangeLength = 0.0f;
	
	private float m_intensity = 1.0f;
    public float m_originalIntensity = 1.0f;
	
    Timer m_timer;
	
	// ---------------------------------------------------
	public CES2ActionTaskWeatherEffect( ) { }
	
	// ---------------------------------------------------
	public override ActionTaskType GetTaskType() { return ActionTaskType.WeatherEffect; }
	
	// ----------------------------------------------------
	public override string GetTaskIconPath() { return "Assets/Gizmos/CES/ces_action_weather.png"; }
	
    // -------------------------------------------------------
    static public string GetCategorizedType() { return CES2Object.GetTaskCategoryName(CESTaskCategory.Effects) + "/"+ CES2Action.GetTaskTypeName(ActionTaskType.WeatherEffect); }
	
	// -------------------------------------------------------
    WeatherManager m_weatherManager = null;
    /// <summary>
    /// Set only in Init when the manager had to be found on the pattern's parent.
    /// </summary>
    bool m_parentMode = false;

	// ---------------------------------------------------
	public override void MapSubscriptions() 
	{
		// ----------------------------
        m_parent.SubscriptionPackageList.Add(new SubscriptionPackage2("Intensity [-1...1]", UpdateIntensity));
		// ----------------------------
	}
	
	// ---------------------------------------------------
	public void UpdateIntensity(float theValue, PublisherUpdateMethod method)
	{
		// ----------------------
        m_parent.UpdateSubscriptionValue(ref m_intensity, m_originalIntensity, theValue, method);
        // Keeps intensity within the range advertised by the subscription name, whatever the
        // publisher update method produces.
        m_intensity = Mathf.Clamp(m_intensity, -1.0f, 1.0f);
		// ----------------------
	}

	// -------------------------------------------------------
	public override void Init(CES2Action parent)
	{
        base.Init(parent);
        m_timer = new Timer();
		// ----------------------------
		// if the actor might not have set a weather pattern, don't continue
		if (m_weatherPattern == null) { return; }
		// ----------------------------
		// otherwise, if it is a manager itself, we'll track it that way
        m_weatherManager = m_weatherPattern.GetComponent<WeatherManager>();
		// ----------------------------
		// otherwise, if it is a system, then we will just access the parent as the manager... this might mis fire
        if (m_weatherManager == null && m_weatherPattern.transform.parent != null) {
            // Parent mode means the pattern is one system under a manager, so DoUpdate sets only
            // this pattern's value on that manager.
            m_weatherManager = m_weatherPattern.transform.parent.GetComponent<WeatherManager>();
            m_parentMode = true;
        }
	}
	
	// ---------------------------------------------------
	public override void DoWork()
	{
		// ----------------------------
        if (m_weatherPattern == null) {
            // Marking completion does not return early, so the timer still starts and the update
            // keeps running until the length elapses.
            m_parent.ActionCompleted = true;
		}
		
		// ----------------------------
		// weather change initialize
        m_timer.StartTiming();
		
		// ----------------------------
		// OLD SUBSCRIPTIONS
		m_parent.UpdateSubscriptions();
	}
	
	
	// ---------------------------------------------------
	public override void DoUpdate()
	{
		base.DoUpdate();
		
		// ----------------------------
		// OLD SUBSCRIPTIONS
		m_parent.UpdateSubscriptions();

        // ----------------------------
        // Update motion over time...
        if (m_timer.IsTiming())
        {
            // Clamped so curves are only sampled in 0..1 even when the timer runs past the change
            // length.
            float normalizedTime = Mathf.Clamp01(m_timer.GetElapsedPercentage(m_weatherChangeLength));
			
			// ------------------------------------
			if (m_weatherPattern != null && m_weatherChange != null)
			{
				// The curve output is clamped to 0..1 before scaling, and only the magnitude of
				// intensity is used, so -0.5 and 0.5 both give half strength; a curve value of 0.8
				// at intensity -0.5 sets 0.4.
				float weatherChangeValue = Mathf.Clamp01(m_weatherChange.Evaluate(normalizedTime)) * Mathf.Abs(m_intensity);

				// ----------------------------
				// try to get the pattern's own weather component
				WeatherManager theParentWeather = m_weatherPattern.GetComponent<WeatherManager>();

				// ------------------------------------
				// the pattern is a manager itself, so we need to set its subsystems
                if (!m_parentMode)
                {
					// if we can get the pattern's weather manager, then we'll iterate though it's states an use them
					if (m_weatherManager != null)
					{
						// The loop runs over WeatherStates but indexes WeatherSystems of the
						// pattern's own manager, so both arrays must be at least as long as
						// WeatherStates.
						for(int i = 0; i < m_weatherManager.WeatherStates.Length; i++)
						{
							// make sure you set the value on our manager, not on the weather pattern
							GameObject thisWeatherSystem = theParentWeather.WeatherSystems[i];
							m_weatherManager.SetWeatherSystemValue(thisWeatherSystem, weatherChangeValue);
						}
					}
				}
				// ----------------------------
				// otherwise, if we can get the parent's weather manager, we import these values into it on behalf of the subsystem
				else
				{
					// ----------------------------
					// if we have a valid weather manager, then we'll use it
					if (m_weatherManager != null)
					{
						// The pattern itself is the system whose value is set on the parent's
						// manager.
						m_weatherManager.SetWeatherSystemValue(m_weatherPattern, weatherChangeValue);
					}
				}
			}
			
			// ------------------------------------
			// finally, if there is a wind curve, we will grab wind and apply it
			if (m_weatherWindChange != null)
			{
				// Wind and audio are only fed while the wind curve exists, so the audio curve has
				// no effect without a wind curve.
				float windIntensity = m_weatherWindChange.Evaluate(normalizedTime);
				// This is a static accumulator shared by every weather task, so it adds to other
				// tasks' contributions rather than replacing them.
				WeatherManager.AccumulateWindIntensity(windIntensity);

				float audioIntensity = m_audioIntensity.Evaluate(normalizedTime);
				WeatherManager.AccumulateAudioIntensity(audioIntensity);
			}
			
			// ------------------------------------
            if (m_timer.IsRunElapsed(m_weatherChangeLength))
            {
                m_timer.StopTiming();
                m_parent.ActionCompleted = true;
            }
        }
	}


    //---------------------------------------------------------------------------------
    public override bool UsesProgressBar() { return (m_parent.IsActivated && !m_parent.ActionCompleted && m_weatherChangeLength > 0.0f); }
    /// <summary>
    /// Guards against being queried before Init has created the timer.
    /// </summary>
    public override float ProgressBarPct { get { return m_timer != null ? m_timer.GetElapsedPercentage(m_weatherChangeLength) : 0.0f; } }
    //---------------------------------------------------------------------------------
}
