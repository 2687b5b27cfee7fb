/*
 * Drives the material's _SlopeDirection vector from a 0 to 1 slider value. SetSliderValue stores
 * the clamped value, and each Update passes it through m_morphCurve, scales it by m_Scale and
 * writes the result.
 */
using UnityEngine;

public class SlopeDirectionMorpher : Morpher {

    public AnimationCurve       m_morphCurve;

    public float                m_Percentage;

    public float m_Scale = 5;


    // Use this for initialization
    void Start()
    {
        if ( !GetComponent<Renderer>().material.HasProperty( "_SlopeDirection" ) )
        {
        }
    }
    
    // Update is called once per frame
	void Update () 
    {
        m_Percentage    = Mathf.Clamp( m_Percentage, 0.0f, 1.0f );

        float newValue  = m_morphCurve.Evaluate( m_Percentage ) * m_Scale;

        // Only the y component varies: a curve output of 0.4 with m_Scale 5 gives (0, 2, 0, 1).
        GetComponent<Renderer>().material.SetVector( "_SlopeDirection", new Vector4( 0.0f, newValue, 0.0f, 1.0f ) );
	}

    public override void SetSliderValue( float _value )
    {
        m_Percentage    = Mathf.Clamp( _value, 0.0f, 1.0f );
    }
}
