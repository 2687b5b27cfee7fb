/*
 * Switches this game object on or off from a slider percentage. The percentage is clamped to 0–1
 * and run through the activation curve, and the result is clamped too. A result at or above the
 * threshold activates the object, and anything lower deactivates it. Start applies the state from
 * the inspector value.
 */
using UnityEngine;

// This class allows activating a gameobject based on an animation curve and a "threshold"
public class ActivationMorpher : Morpher
{
    public float m_Percentage;
    public AnimationCurve m_activationCurve;
    public float m_activationThreshold = 0.5f;
    
    void Start()
    {
        UpdateActivation();
    }

    void Awake()
    {
    }

    public virtual void Update()
    {
    }

    void UpdateActivation()
    {
        m_Percentage = Mathf.Clamp(m_Percentage, 0.0f, 1.0f);
        // Example: with threshold 0.5, a curve value of 0.7 activates the object and 0.3
        // deactivates it.
        float value = Mathf.Clamp(m_activationCurve.Evaluate(m_Percentage), 0.0f, 1.0f);
        if(value >= m_activationThreshold)
        {
            // SetActive is only called when the state actually changes.
            if(!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
        }
        else
        {
            if(gameObject.activeSelf)
            {
                gameObject.SetActive(false);
            }
        }
    }

    public override void SetSliderValue(float _value)
    {
        m_Percentage = Mathf.Clamp(_value, 0.0f, 1.0f);
        UpdateActivation();
    }

};
