/*
 * Blends between consecutive data objects, driven by a source value (environment time of day, real
 * time, weather system state or wind strength) read through an animation curve. The curve's flat
 * keys, where both tangents are zero, mark the steps between objects. OnEnable collects those keys
 * and subscribes to zone events. Each Update finds the current step, hands a neighbouring data
 * object to the implementer when the step changes, and calls Blend with how far the curve has
 * moved toward the next key's value. Reset runs on zone load and on time-of-day reset events, and
 * restores the pair and the blend at once.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class MultistepKeyframeCurve<T> : MonoBehaviour, IMultistepKeyframeGameObject<T>, IEnvironmentTimeSupport
{
    /// <summary>
    /// Receives the SetNextObject, SetPrevObject and Blend calls; OnEnable points it at this
    /// component.
    /// </summary>
    public IMultistepKeyframeGameObject<T> m_gameObject;
    // used for transitioning between gameObjects
    public AnimationCurve m_transitionsCurve;
    /// <summary>
    /// When set, OnEnable uses this component's transition curve in place of its own, so several
    /// components can share one set of steps.
    /// </summary>
    public MultistepKeyframeCurve<Object> m_referenceCurveOverride;
    /// <summary>
    /// Index of the flat key whose step was last applied; Update compares against it to detect a
    /// step change.
    /// </summary>
    private int m_currKeyframeIndex;
    /// <summary>
    /// Flat keys only, in curve order; the code reads this list and m_dataObjects with the same
    /// index.
    /// </summary>
    private List<Keyframe> m_transitionKeyframes;
    public List<T> m_dataObjects;
    public TransitionSource m_transitionSource;
    public bool m_loop = true;

    /// <summary>
    /// Time of the curve's last key, set in OnEnable and exposed through MaxTime.
    /// </summary>
    private float m_maxTime;

    public abstract void SetNextObject(T obj);
    public abstract void SetPrevObject(T obj);
    public abstract void Blend(float amount);

    public virtual void Start()
    {
    }

    /// <summary>
    /// On a zone load, environment-driven curves subscribe to its time-of-day events, then Reset
    /// applies the current state; a missing zone or environment manager skips both.
    /// </summary>
    public void HandleZoneEvent(ZoneEventArgs args)
    {
        if (args.IsLoaded)
        {
            if (TransitionSource.EnvironmentTime == m_transitionSource)
            {
                Zone zone = ZoneManager.Instance.ActiveZoneObject;
                if (zone == null)
                {
                    return;
                }

                EnvironmentManager environmentManager = zone.EnvironmentManager;
                if (environmentManager == null)
                {
                    return;
                }

                environmentManager.TimeOfDayEventOccurred += HandleResetEvent;
            }

            Reset();
        }
    }

    public virtual void OnEnable()
    {
        m_gameObject = this;
        ZoneManager.Instance.ZoneEventOccurred += HandleZoneEvent;
        if (m_referenceCurveOverride != null)
        {
            m_transitionsCurve = m_referenceCurveOverride.m_transitionsCurve;
        }

        if (m_dataObjects != null && m_dataObjects.Count > 0 && m_transitionsCurve != null)
        {
            Keyframe[] keyframes = m_transitionsCurve.keys;
            m_transitionKeyframes = new List<Keyframe>();
            for (int i = 0; i < keyframes.Length; i++)
            {
                Keyframe key = keyframes[i];
                // A key marks a step only when both tangents are exactly zero; sloped keys just
                // shape the curve between steps.
                if (key.inTangent == 0 && key.outTangent == 0)
                {
                    m_transitionKeyframes.Add(key);
                }
            }

            m_maxTime = m_transitionsCurve.keys[m_transitionsCurve.length - 1].time;
        }
    }

    public virtual void Update()
    {
        float x = 0;
        Zone zone = ZoneManager.Instance.ActiveZoneObject;
        if (zone == null)
        {
            return;
        }

        switch (m_transitionSource)
        {
            case TransitionSource.EnvironmentTime:
                EnvironmentManager environmentManager = zone.EnvironmentManager;
                if (environmentManager == null)
                {
                    return;
                }

                x = environmentManager.GetTimeOfDay();
                break;

            case TransitionSource.RealTime:
                // Loops real time over the curve length: with the last key at 24, Time.time 30
                // gives x = 6.
                x = Time.time % m_transitionsCurve.keys[m_transitionsCurve.length - 1].time;
                break;

            case TransitionSource.WeatherSystem:
                if (zone.WeatherManager == null)
                {
                    return;
                }

                x = zone.WeatherManager.GetWeatherSystemValue(gameObject);
                break;

            case TransitionSource.WindStrength:
                x = Mathf.Abs(WeatherManager.WindIntensity);
                break;
        }

        int i = GetKeyframeIndex(x);
        int j = (i + 1) % m_dataObjects.Count;
        // A move of exactly one step forward (k == i, wrapping at the end) passes the object after
        // the new step to SetNextObject; any other change, including a step back, passes the
        // object before the old step to SetPrevObject.
        if (m_currKeyframeIndex != i)
        {
            int k = (m_currKeyframeIndex + 1) % m_dataObjects.Count;
            int l = (m_currKeyframeIndex - 1 + m_dataObjects.Count) % m_dataObjects.Count;

            if (k == i)
            {
                if (j < m_dataObjects.Count)
                {
                    m_gameObject.SetNextObject(m_dataObjects[j]);
                }
            }
            else
            {
                m_gameObject.SetPrevObject(m_dataObjects[l]);
            }
            m_currKeyframeIndex = i;
            j = (i + 1) % m_dataObjects.Count;
        }

        // The blend is the curve value past the current flat key, scaled by the inverse span to
        // the next one. With flat values 1 and 2 and Evaluate(x) = 1.5, amount = (1.5 - 1) * 1 =
        // 0.5. When the next step wraps to 0, f2 is the first key's value rather than an inverse
        // span. If the following index has no flat key, the blend is held at 1.
        float f = m_transitionKeyframes[i].value;
        if (j < m_transitionKeyframes.Count)
        {
            float f2 = 1f / (m_transitionKeyframes[j].value - m_transitionKeyframes[i].value);
            if (j == 0)
            {
                f2 = m_transitionKeyframes[j].value;
            }

            float amount = (m_transitionsCurve.Evaluate(x) - f) * f2;
            m_gameObject.Blend(amount);
        }
        else
        {
            m_gameObject.Blend(1f);
        }
    }

    /// <summary>
    /// Returns the last flat key at or before the value, or the last key when the value comes
    /// before the first one. With flat keys at times 6 and 18, a value of 3 gives 1, 10 gives 0 and
    /// 20 gives 1. Returns 0 until OnEnable has built the list.
    /// </summary>
    protected int GetKeyframeIndex(float timeOfDay)
    {
        if (null == m_transitionKeyframes)
        {
            return 0;
        }

        for (int i = 0; i < m_transitionKeyframes.Count; i++)
        {
            if (m_transitionKeyframes[i].time > timeOfDay)
            {
                return 0 == i ? (m_transitionKeyframes.Count - 1) : (i - 1);
            }
        }

        return m_transitionKeyframes.Count - 1;
    }

    /// <summary>
    /// Sets the current and next objects and the blend directly from the source value.
    /// Weather-system and wind-strength sources are not read here, so they are placed at time 0.
    /// </summary>
    public void Reset()
    {
        float time = 0f;
        switch (m_transitionSource)
        {
            case TransitionSource.EnvironmentTime:
                Zone zone = ZoneManager.Instance.ActiveZoneObject;
                if (zone == null)
                {
                    return;
                }

                EnvironmentManager environmentManager = zone.EnvironmentManager;
                if (environmentManager == null)
                {
                    return;
                }

                time = environmentManager.GetTimeOfDay();
                break;

            case TransitionSource.RealTime:
                time = Time.time % m_transitionsCurve.keys[m_transitionsCurve.length - 1].time;
                break;
        }
        int i = GetKeyframeIndex(time);
        // Wraps to 0 only when i + 1 is larger than the key count, so the last index gives
        // nextIndex == Count; the data-object check below then sets it to 0.
        int nextIndex = ((i + 1) > m_transitionKeyframes.Count) ? 0 : (i + 1);
        if (nextIndex >= m_dataObjects.Count)
        {
            nextIndex = 0;
        }

        // Passes the current step's object and then the following one to SetNextObject, in that
        // order.
        SetNextObject(m_dataObjects[i]);
        SetNextObject(m_dataObjects[nextIndex]);
        float f = m_transitionKeyframes[i].value;
        float inverseSpan = 1f / (m_transitionKeyframes[nextIndex].value - m_transitionKeyframes[i].value);
        float amount = (m_transitionsCurve.Evaluate(time) - f) * inverseSpan;
        m_gameObject.Blend(amount);
        m_currKeyframeIndex = i;
    }

    /// <summary>
    /// Only the Reset time-of-day event triggers Reset; other event types are ignored.
    /// </summary>
    public void HandleResetEvent(TimeOfDayEventArgs args)
    {
        if (args.TimeOfDay == TimeOfDayEventType.Reset)
        {
            Reset();
        }
    }

    public float MaxTime
    {
        get { return m_maxTime; }
    }
}
