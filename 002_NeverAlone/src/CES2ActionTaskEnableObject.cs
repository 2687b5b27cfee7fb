/*
 * Activates or deactivates a GameObject, either at once or through a TimedAlphaMorpher fade. Init
 * resolves the target, which is a mapped object or a player. It hooks the fade-complete event of
 * the mapped object's morpher and caches actors and an AlphaBlendObject from the target. DoWork
 * either switches the object and completes, or starts a fade and leaves completion to
 * FinishedFadingOut, which also deactivates the object once a fade-out is finalized.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;

public class CES2ActionTaskEnableObject : CESActionTask
{
    public GameObject m_enableObject;
    public bool m_doEnable;
    /// <summary>
    /// This only takes effect when the mapped object has a TimedAlphaMorpher; otherwise DoWork
    /// switches the object immediately.
    /// </summary>
    public bool m_enableUseFade = false;

    //Internal
    private GameObject m_theSubject;
    private TimedAlphaMorpher m_timedAlphaMorpher;
    private ActorController[] m_actors;
    private AlphaBlendObject m_alphaBlendObject;

    public override ActionTaskType GetTaskType()
    {
        return ActionTaskType.EnableObject;
    }
    public override string GetTaskIconPath()
    {
        return "Assets/Gizmos/CES/ces_action_power.png";
    }
    public static new string GetCategorizedType()
    {
        return CES2Object.GetTaskCategoryName(CESTaskCategory.Transform) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.EnableObject);
    }

    public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
    {
        m_enableObject = theObject.ValidateCESMapping("m_enableObject", m_enableObject);
        if (m_enableObject)
        {
            referenceList.Add(new CESReferenceObject(m_enableObject, CESObjectType.Action));
        }
    }

    public override void Init(CES2Action parent)
    {
        base.Init(parent);

        if (m_parent.m_subjectType == CESSubjectType.No_Player_Indicated)
        {
            m_theSubject = m_enableObject;
        }
        else
        {
            m_theSubject = PlayerManager.GetPlayer(m_parent.m_subjectType);
        }

        if (m_enableObject)
        {
            // The morpher is taken from the mapped object even when the target is a player.
            m_timedAlphaMorpher = m_enableObject.GetComponent<TimedAlphaMorpher>();
            if (m_timedAlphaMorpher)
            {
                m_timedAlphaMorpher.FadeComplete += new TimedAlphaMorpher.FadeCompleteHandler(FinishedFadingOut);
            }

            // For a player subject m_theSubject comes from PlayerManager rather than m_enableObject,
            // and is null while that player is not spawned.
            if (m_theSubject)
            {
                // The search includes ActorControllers on the target itself and on all its
                // children.
                m_actors = m_theSubject.GetComponentsInChildren<ActorController>();

                m_alphaBlendObject = m_theSubject.GetComponent<AlphaBlendObject>();
            }
        }
    }

    public override void DoWork()
    {
        if (!m_theSubject)
        {
            return;
        }

        // When disabling without a fade, every cached actor is unparented before the object is
        // switched off; with a fade the actors are left in place.
        if (!m_doEnable && m_actors != null)
        {
            foreach (ActorController actor in m_actors)
            {
                if (!m_enableUseFade)
                {
                    actor.UnparentFromObject();
                }
            }
        }

        if (m_alphaBlendObject != null)
        {
            m_alphaBlendObject.Update();
        }

        if (m_enableUseFade)
        {
            if (m_timedAlphaMorpher)
            {
                if (m_doEnable)
                {
                    // The object is switched active before FadeIn is called, so the fade runs on
                    // an active object.
                    if (!m_theSubject.activeSelf)
                    {
                        m_theSubject.SetActive(true);
                    }
                    m_timedAlphaMorpher.FadeIn();
                }
                else
                {
                    // Both completion and deactivation wait for FinishedFadingOut.
                    m_timedAlphaMorpher.FadeOut();
                }
            }
            else
            {
                // ObjectDisabled is fired only when disabling a subject for which IsLive returns
                // true.
                if (!m_doEnable && m_theSubject.IsLive())
                {
                    GameEventManager.Instance.FireEvent(GameEvent.ObjectDisabled, m_theSubject, GameEventManager.DefaultGameEventArgs);
                }
                m_theSubject.SetActive(m_doEnable);
                m_parent.ActionCompleted = true;
            }
        }
        else
        {
            if (!m_doEnable && m_theSubject.IsLive())
            {
                GameEventManager.Instance.FireEvent(GameEvent.ObjectDisabled, m_theSubject, GameEventManager.DefaultGameEventArgs);
            }
            m_theSubject.SetActive(m_doEnable);
            m_parent.ActionCompleted = true;
        }
    }

    public void FinishedFadingOut(TimedAlphaMorpher fader, FadeArgs args)
    {
        // This branch handles only a finalized fade-out from this task's own morpher while the
        // task is set to disable. The event is fired and the object deactivated only if the object
        // is still active.
        if (fader == m_timedAlphaMorpher && args.m_fadeIn == m_doEnable && !args.m_fadeIn && args.m_finalized)
        {
            if (m_enableObject.activeSelf)
            {
                GameEventManager.Instance.FireEvent(GameEvent.ObjectDisabled, m_enableObject, GameEventManager.DefaultGameEventArgs);
                m_enableObject.SetActive(false);
            }
        }

        if (m_parent.IsActivated && fader == m_timedAlphaMorpher)
        {
            // The action completes when the fade direction matches the request: a fade-in for
            // enable or a fade-out for disable, and only while the parent action is activated.
            if ((m_doEnable && args.m_fadeIn) || (!m_doEnable && !args.m_fadeIn))
            {
                m_parent.ActionCompleted = true;
            }
        }
    }
}
