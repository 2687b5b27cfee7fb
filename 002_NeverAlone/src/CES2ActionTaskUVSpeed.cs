/*
 * Drives the x and/or y scroll rate of a ScrollingUVs component. With a positive duration, DoWork
 * starts a timer, and DoUpdate sets each enabled axis to its curve value at the elapsed fraction
 * times the target speed until the time runs out. Otherwise DoWork sets the rates to the speeds at
 * once. SpeedX and SpeedY can be driven by subscriptions, against the values saved in Init.
 */
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Modifies the UV Speed of an object with a ScrollingUVs script.
/// </summary>
public class CES2ActionTaskUVSpeed : CESActionTask
{
    public ScrollingUVs m_uvObject;
    public bool m_doX = true;
    public bool m_doY = true;
    public float m_speedX = 1f;
    public float m_speedY = 1f;
    public float m_duration = 1f;
    /// <summary>
    /// Both default curves stay at 0 across 0–1, so an unedited timed run holds the rate at zero.
    /// </summary>
    public AnimationCurve m_curveX = AnimationCurve.Linear(0f, 0f, 1f, 0f);
    public AnimationCurve m_curveY = AnimationCurve.Linear(0f, 0f, 1f, 0f);
    private Timer m_timer;

    /// <summary>
    /// Baselines for the SpeedX and SpeedY subscriptions, captured in Init.
    /// </summary>
    private float m_originalSpeedX;
    private float m_originalSpeedY;


    public override ActionTaskType GetTaskType()
	{
		return ActionTaskType.ScrollingUVSpeed;
	}
	
	public override string GetTaskIconPath()
	{
		return "Assets/Gizmos/CES/ces_action_uv.png";
	}

	public static string GetCategorizedType()
	{
		return CES2Object.GetTaskCategoryName(CESTaskCategory.Effects) + "/" 
			+ CES2Action.GetTaskTypeName(ActionTaskType.ScrollingUVSpeed);
	}

    public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
    {
        m_uvObject = theObject.ValidateCESMapping<ScrollingUVs>("m_uvObject", m_uvObject);
        if (m_uvObject)
        {
            referenceList.Add(new CESReferenceObject(m_uvObject.gameObject, CESObjectType.Action));
        }
    }

	public override void MapSubscriptions()
	{
		m_parent.SubscriptionPackageList.Add(new SubscriptionPackage2("SpeedX", UpdateSpeedX));
		m_parent.SubscriptionPackageList.Add(new SubscriptionPackage2("SpeedY", UpdateSpeedY));
	}

	public void UpdateSpeedX(float theValue, PublisherUpdateMethod method)
	{
        m_parent.UpdateSubscriptionValue(ref m_speedX, m_originalSpeedX, theValue, method);
	}

    public void UpdateSpeedY(float theValue, PublisherUpdateMethod method)
    {
        m_parent.UpdateSubscriptionValue(ref m_speedY, m_originalSpeedY, theValue, method);
    }


	public override void Init(CES2Action parent)
	{
		base.Init(parent);
		m_timer	= new Timer();

        m_originalSpeedX = m_speedX;
        m_originalSpeedY = m_speedY;
	}

	public override void DoWork()
	{
        if (m_uvObject == null)
        {
            return;
        }

        // A zero or negative duration applies the speeds instantly and completes.
        if (m_duration > 0)
        {
            m_timer.StartTiming();
        }
        else
        {
            m_parent.UpdateSubscriptions();
            if (m_doX)
            {
                m_uvObject.uvAnimationRate.x = m_speedX;
            }
            if (m_doY)
            {
                m_uvObject.uvAnimationRate.y = m_speedY;
            }
            m_parent.ActionCompleted = true;
        }
    }
	
	public override void DoUpdate()
	{
		base.DoUpdate();

        if (m_uvObject == null)
        {
            return;
        }

        m_parent.UpdateSubscriptions();

        // Rate = curve(fraction) × speed; for example, a curve value of 0.5 with speed 2 gives a
        // rate of 1.
        float elapsedPct = m_timer.GetElapsedPercentage(m_duration);
        if (m_doX)
        {
            m_uvObject.uvAnimationRate.x = m_curveX.Evaluate(elapsedPct) * m_speedX;
        }
        if (m_doY)
        {
            m_uvObject.uvAnimationRate.y = m_curveY.Evaluate(elapsedPct) * m_speedY;
        }

		// The last rate written is the curve value at the final fraction times speed, and it stays
		// in place after completion.
		if (m_timer.IsRunElapsed(m_duration))
		{
            m_timer.StopTiming();
            m_parent.ActionCompleted = true;
		}
	}
	
	public override void OnInterrupt()
	{
		base.OnInterrupt();

		// The rates are not restored; they keep the last value written.
		m_timer.StopTiming();

		m_parent.ActionCompleted = true;
	}

	public override bool UsesProgressBar()
	{
		return m_parent.IsActivated && !m_parent.ActionCompleted && m_duration > 0;
	}
	
	public override float ProgressBarPct
	{
		get
		{
			if (m_timer != null)
			{
				return m_timer.GetElapsedPercentage(m_duration);
			}
			
			return 0f;
		}
	}
}
