using UnityEngine;

public class WaterMorpher : Morpher {

    public AnimationCurve       m_morphCurve;

    public float                m_Percentage;

    private WaterEx             m_water;

    /// <summary>
    /// Starting at 1 means a slider already at 1 never pushes a first speed to the water.
    /// </summary>
    private float               m_PrevPercentage    = 1.0f;


    // Use this for initialization
    void Start()
    {
        m_water     = GetComponent<WaterEx>();
    }
    
    // Update is called once per frame
	void Update () 
    {
        if ( m_water == null ) 
            return;

        m_Percentage     = Mathf.Clamp( m_Percentage, 0.0f, 1.0f );

        //  Sample the animation curve from 0 to 1
        float percent   = m_morphCurve.Evaluate( m_Percentage );
        

        //  The percentage hasn't changed and therefore the water doesn't need an update.
        if ( Mathf.Approximately( m_Percentage, m_PrevPercentage ) )
            return;


        // The change test uses the raw percentage, so curve edits only take effect after the
        // slider moves.
        m_water.SetWaveSpeedScale( percent );


        //  Remember the final value so we don't do the same work if percentage is unchanged.
        m_PrevPercentage = m_Percentage;
	}

    public override void SetSliderValue( float _value )
    {
        m_Percentage    = Mathf.Clamp( _value, 0.0f, 1.0f );
    }
}
