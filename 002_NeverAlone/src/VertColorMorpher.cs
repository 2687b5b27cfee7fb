/*
 * Maps a 0 to 1 slider value through m_morphCurve onto two material floats. A positive curve
 * output sets _VertexColorFactor to 1 minus it. A negative output keeps the factor at 1 and sets
 * _VertexColorAdd to its magnitude. Zero gives factor 1 and add 0.
 */
using UnityEngine;

public class VertColorMorpher : Morpher {

    public AnimationCurve       m_morphCurve;

    public float                m_Percentage;


    // Use this for initialization
    void Awake()
    {
        if ( !GetComponent<Renderer>().material.HasProperty( "_VertexColorFactor" ) )
        {
        }
        if ( !GetComponent<Renderer>().material.HasProperty( "_VertexColorAdd" ) )
        {
        }
    }
    
    // Update is called once per frame
	void Update () 
    {
        // Clamped again each frame because m_Percentage is public and can be set without
        // SetSliderValue.
        m_Percentage    = Mathf.Clamp( m_Percentage, 0.0f, 1.0f );

        float newValue  = m_morphCurve.Evaluate( m_Percentage );
        // A curve output of 0.3 gives factor 0.7 and add 0, while -0.3 gives factor 1 and add 0.3.
        if ( newValue > 0.0f )
        {
            float factor    = 1.0f - newValue;

            GetComponent<Renderer>().material.SetFloat( "_VertexColorFactor", factor );
            GetComponent<Renderer>().material.SetFloat( "_VertexColorAdd", 0 );
        }
        else if ( newValue < 0.0f )
        {
            float factor    = -1.0f*newValue;

            GetComponent<Renderer>().material.SetFloat( "_VertexColorFactor", 1.0f );
            GetComponent<Renderer>().material.SetFloat( "_VertexColorAdd", factor );
        }
        else
        {
            GetComponent<Renderer>().material.SetFloat( "_VertexColorFactor", 1 );
            GetComponent<Renderer>().material.SetFloat( "_VertexColorAdd", 0 );
        }
	}

    public override void SetSliderValue( float _value )
    {
        m_Percentage    = Mathf.Clamp( _value, 0.0f, 1.0f );
    }
}
