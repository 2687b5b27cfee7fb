/*
 * An action task that changes either a Light's color and intensity or the scene's ambient light
 * color, instantly or over time. DoWork applies at once any channel whose duration is zero or
 * less. For each timed channel it snapshots the starting value and starts that channel's Timer.
 * DoUpdate then interpolates each running channel from its snapshot toward the target along its
 * curve, and completes the action once both channels are done. A subscribed scrub percentage
 * replaces the timers as the interpolation factor, and both durations can themselves be driven by
 * subscriptions whose bases are taken in Init.
 */
using UnityEngine;
using System.Collections.Generic;

public class CES2ActionTaskLighting : CESActionTask
{
    /// <summary>
    /// When true, the color goes to RenderSettings.ambientLight, intensity is never timed, and
    /// m_light is not required.
    /// </summary>
    public bool m_useAmbientLight = false;

    public Light m_light;
    public Color m_lightingColor;
    public float m_lightingIntensity;

    public AnimationCurve m_lightingColorCurve;
    public AnimationCurve m_lightingIntensityCurve;

    /// <summary>
    /// A duration of zero or less makes that channel take its target value at once.
    /// </summary>
    public float m_lightingColorDuration =0; 
    public float m_lightingIntensityDuration = 0;

    private Timer m_timerColor;
    private Timer m_timerIntensity;

    /// <summary>
    /// Starting values captured by DoWork for timed channels; they form the 0% end of each
    /// interpolation.
    /// </summary>
    private Color m_originalColor;
    private float m_originalIntensity;

    /// <summary>
    /// Per-channel completion flags. DoUpdate completes the action only when both are true.
    /// </summary>
    private bool m_colorDone;
    private bool m_intensityDone;

    /// <summary>
    /// Bases for the duration subscriptions, taken from the durations at Init.
    /// </summary>
    public float m_originalColorDuration;
    public float m_originalIntensityDuration;

    public override ActionTaskType GetTaskType()
    {
        return ActionTaskType.Lighting;
    }

    public override string GetTaskIconPath()
    {
        return "Assets/Gizmos/CES/ces_action_bulb.png";
    }

    public static string GetCategorizedType()
    {
        return CES2Object.GetTaskCategoryName(CESTaskCategory.Effects) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.Lighting);
    }

    public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
    {
        m_light = theObject.ValidateCESMapping<Light>("m_light", m_light);
        if (m_light)
            referenceList.Add(new CESReferenceObject(m_light.gameObject, CESObjectType.Action));
    }

    public override void MapSubscriptions()
    {
        m_parent.SubscriptionPackageList.Add(new SubscriptionPackage2("Color Duration", UpdateColorDuration));
        m_parent.SubscriptionPackageList.Add(new SubscriptionPackage2("Intensity Duration", UpdateIntensityDuration));
        m_parent.SubscriptionPackageList.Add(new SubscriptionPackage2(SCRUB_PERCENTAGE_NAME, UpdateScrubPercentage));
        
    }

    public void UpdateColorDuration(float theValue, PublisherUpdateMethod method)
    {
        m_parent.UpdateSubscriptionValue(ref m_lightingColorDuration, m_originalColorDuration, theValue, method); 
    }

    public void UpdateIntensityDuration(float theValue, PublisherUpdateMethod method)
    {
        m_parent.UpdateSubscriptionValue(ref m_lightingIntensityDuration, m_originalIntensityDuration, theValue, method);
    
    }
    public void UpdateScrubPercentage(float theValue, PublisherUpdateMethod method)
    {
        m_parent.UpdateScrubPercentage(ref m_scrubPercentage, theValue, method);
        // Scrubbing stops both timers, so from here on DoUpdate drives the interpolation from the
        // scrub value instead of elapsed time.
        StopTiming();  //Stop time if using scrub
    }

    public override void Init(CES2Action parent)
    {
        base.Init(parent);
        m_originalColorDuration = m_lightingColorDuration;
        m_originalIntensityDuration = m_lightingIntensityDuration;
        m_timerColor = new Timer();
        m_timerIntensity = new Timer();
    }

    public override void DoWork()
    {
        if ((!m_useAmbientLight) && (m_light == null) )
        {
            m_parent.ActionCompleted = true;
            return;
        }

        // Both flags start true so that a channel which is instant or unused never holds up
        // completion. Only the timed channels clear their flag below.
        m_colorDone = true;
        m_intensityDone = true;
        m_parent.UpdateSubscriptions();

        // Both channels are instant: the targets are applied and the action finishes in this call,
        // without going through DoUpdate.
        if ((m_lightingColorDuration <= 0.0f) && (m_lightingIntensityDuration <= 0.0f))
        {
            if (m_useAmbientLight)
                RenderSettings.ambientLight = m_lightingColor;
            else if (m_light)
            {
                m_light.color = m_lightingColor;
                m_light.intensity = m_lightingIntensity;
            }
            m_parent.ActionCompleted = true;
        }
        else
        {
            // Each channel is handled on its own, so one can be timed while the other is set at
            // once.
            if (m_lightingColorDuration > 0.0f)
            {
                m_colorDone = false;
                if (m_useAmbientLight)
                    m_originalColor = RenderSettings.ambientLight;
                else if (m_light)
                    m_originalColor = m_light.color;
                m_timerColor.StartTiming();
            }
            else if (m_useAmbientLight)
                RenderSettings.ambientLight = m_lightingColor;
            else if (m_light)
                m_light.color = m_lightingColor;
            // Intensity is timed only for a real light. With ambient lighting this branch is
            // skipped and m_intensityDone stays true.
            if ((!m_useAmbientLight) && (m_lightingIntensityDuration > 0.0f))
            {
                m_intensityDone = false;
                m_originalIntensity = m_light.intensity;
                m_timerIntensity.StartTiming();
            }
            else if ((!m_useAmbientLight) && m_light)
                m_light.intensity = m_lightingIntensity;
        }
    }

    public void StopTiming()
    {
        m_timerColor.StopTiming();
        m_timerIntensity.StopTiming();
    }

    /// <summary>
    /// Stops both timers where they are and completes the action, leaving the light at its last
    /// interpolated values.
    /// </summary>
    public override void OnInterrupt()
    {
        base.OnInterrupt();
        m_timerColor.StopTiming();
        m_timerIntensity.StopTiming();
        m_parent.ActionCompleted = true;
    }

    public override void DoUpdate()
    {
        base.DoUpdate();
        m_parent.UpdateSubscriptions();

        // A channel is processed while its timer runs or while a scrub subscription is active.
        if ((m_scrubSubscribed) || (m_timerColor.IsTiming()))
        {
            float pctColor = 0.0f;
            if (m_scrubSubscribed)
            {
                //Using the scrub percentage.
                pctColor = m_scrubPercentage;
            }
            else
            {
                //Using duration / timer.
                pctColor = m_lightingColorCurve.Evaluate(m_timerColor.GetElapsed() / m_lightingColorDuration);
            }

            // The factor is clamped to 0..1, so a curve or scrub value outside that range cannot
            // push the color past either end. For example, a linear curve with duration 2 and 0.5
            // elapsed evaluates at 0.25, giving a color a quarter of the way from the snapshot to
            // the target.
            Color tempColor = Color.Lerp(m_originalColor, m_lightingColor, Mathf.Clamp01(pctColor));
            if (m_useAmbientLight)
                RenderSettings.ambientLight = tempColor;
            else if (m_light)
                m_light.color = tempColor;


            // The timer is stopped only after this frame's value has been applied, so the final
            // frame uses the curve evaluated at or beyond its end before the channel is marked
            // done.
            if (m_timerColor.IsRunElapsed(m_lightingColorDuration))
            {
                m_timerColor.StopTiming();
                m_colorDone = true;
            }
        }

        if ((m_scrubSubscribed) || (m_timerIntensity.IsTiming()))
        {
            float pctIntensity = 0f;
            if(m_scrubSubscribed)
            {
                //Using the scrub percentage.
                pctIntensity = m_scrubPercentage;
            }
            else
            {
                //Using duration / timer.
                pctIntensity = m_lightingIntensityCurve.Evaluate(m_timerIntensity.GetElapsed() / m_lightingIntensityDuration);
            }

            // This guard matters because in scrub mode this block runs even when ambient lighting
            // is selected.
            if (m_light)
                m_light.intensity = Mathf.Lerp(m_originalIntensity, m_lightingIntensity, Mathf.Clamp01(pctIntensity));

            if (m_timerIntensity.IsRunElapsed(m_lightingIntensityDuration))
            {
                m_timerIntensity.StopTiming();
                m_intensityDone = true;
            }
        }

        // Completion requires both flags. A timed channel sets its flag only when its timer has
        // run the full duration.
        if (m_colorDone == true && m_intensityDone == true)
        {
            m_parent.ActionCompleted = true;
        }
    }

    public override bool UsesProgressBar()
    {
        // The bar is shown only while the action is active, unfinished, and has at least one timed
        // channel.
        return m_parent.IsActivated && !m_parent.ActionCompleted && (m_lightingIntensityDuration > 0.0f || m_lightingColorDuration > 0.0f) ;
    }

    public override float ProgressBarPct
    {
        get
        {
        
            // The bar follows the longer channel. For example, color 3 with intensity 1 tracks the
            // color timer, and on a tie the intensity timer is used.
            if (m_lightingColorDuration > m_lightingIntensityDuration)
            {
                if (m_timerColor != null)
                    return m_timerColor.GetElapsedPercentage(m_lightingColorDuration);
            }
            else
            {
                if (m_timerIntensity != null)
                    return m_timerIntensity.GetElapsedPercentage(m_lightingIntensityDuration);
            }

            return 0.0f;
        }
    }
}
