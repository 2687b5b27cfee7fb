/*
 * Fades an AlphaMorpher's slider value between 0 and 1 over m_fadeDuration, timed by a Timer.
 * FadeIn or FadeOut starts the timer, or reverses a fade that is already running. Each Update
 * turns the elapsed time into a slider value and raises FadeComplete when the duration is reached.
 * Updates are skipped while the UIManager reports an insight session playing.
 */
using UnityEngine;

public class TimedAlphaMorpher : AlphaMorpher {
    public float                m_fadeDuration              = 1f;
    public delegate void FadeCompleteHandler(TimedAlphaMorpher fader, FadeArgs args);
    private Timer               m_fadeTimer                 = new Timer();
    private bool                m_fadeIn                    = false;
    public FadeCompleteHandler  FadeComplete;
    private UIManager           m_observedUiManager;

    public void HideAndReset()
    {
        // Stops any running fade without raising FadeComplete, then sets the slider to 0.
        Reset();
        SetSliderValue(0);
    }

    protected override void Awake()
    {
        base.Awake();
        // Makes sure a timer exists before Update or the fade methods use it.
        m_fadeTimer = m_fadeTimer == null ? new Timer() : m_fadeTimer;

        m_observedUiManager = Game.AcquireComponent<UIManager>();
		
	}

    // Update is called once per frame
    void Update ()
    {
        //  Ignore effects while insight session is playing.
        if ( m_observedUiManager != null && m_observedUiManager.InsightPlaying )
            return;

        if ( m_fadeTimer.IsTiming() ) 
        {
            // Fraction of the fade done: 0.25 elapsed of a 1.0 duration shows 0.25 when fading in
            // and 0.75 when fading out.
            float complete               = (m_fadeTimer.GetElapsed() / m_fadeDuration);
            float newValue               = m_fadeIn ? complete : 1.0f - complete;
            SetSliderValue( newValue );

			// The slider is updated on this frame before the timer stops and FadeComplete fires
			// with true as its second argument.
			if ( m_fadeTimer.IsRunElapsed( m_fadeDuration ) )
			{
				m_fadeTimer.StopTiming();

				if ( FadeComplete != null ) {
					FadeComplete( this, new FadeArgs( m_fadeIn, true ) );
				}
			}
        }
	}
	
    void OnDisable()
    {
        if ( m_fadeTimer != null )
        {
            m_fadeTimer.StopTiming();
        }
    }

    public bool IsTiming { get { return m_fadeTimer.IsTiming(); } }
    /// <summary>
    /// Both FadingIn and FadingOut are false once the timer stops, whatever m_fadeIn last held.
    /// </summary>
    public bool FadingIn { get { return IsTiming && m_fadeIn; } }
    public bool FadingOut { get { return IsTiming && !m_fadeIn; } }

    public void Reset()
    {
        m_fadeTimer.StopTiming();
    }

    public void FadeIn()
    {
        if ( !IsTiming )
        {
            m_fadeTimer.StartTiming();
        }
        //  If we're changing to a direction
        else if ( !m_fadeIn ) 
        { 
            // Listeners hear that the old direction ended without completing, because the second
            // argument is false.
            if ( FadeComplete != null ) {
                FadeComplete( this, new FadeArgs( m_fadeIn, false ) );
            }

            // Mirrors the elapsed time so the reversed fade resumes from the current value. With
            // duration 1, a fade-out 0.3 in shows 0.7, and seeking to 0.7 makes the fade-in also
            // show 0.7.
            float seek  = m_fadeDuration - m_fadeTimer.GetElapsed();
            m_fadeTimer.SetElapsed( seek );
        }
        
        m_fadeIn    = true;
        // Applies the new value right away instead of waiting for the next frame.
        Update();
    }

    public void FadeOut()
    {
        if ( !IsTiming )
        {
            m_fadeTimer.StartTiming();
        }
        //  This takes the current state of the timer and flips it so that the next thing that takes over is going to be seamless.
        else if ( m_fadeIn )
        { 
            if ( FadeComplete != null ) {
                FadeComplete( this, new FadeArgs( m_fadeIn, false ) );
            }

            float seek  = m_fadeDuration - m_fadeTimer.GetElapsed();
            m_fadeTimer.SetElapsed( seek );
        }

        m_fadeIn    = false;
    }
}
