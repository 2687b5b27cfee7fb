/*
 * Plays a dialog animation on an NPC by setting its animator parameters and, if it has a legacy
 * Animation component, a facial clip. The action completes either right away or, when waiting for
 * the clip, when the NPC reports leaving a named state. Init subscribes to the NPC's state-change
 * event and Term removes that subscription. While the task waits, the progress bar reads the NPC's
 * elapsed percentage of its current state.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;

public class CES2ActionTaskDialogAnimation : CESActionTask
{
    /// <summary>
    /// When true, completion is left to OnAnimationStateEvent instead of DoWork.
    /// </summary>
    public bool m_waitForClipCompletion = false;
    public string m_animCompletionStateName;
    public int m_animCompletionStateIdx;
    public NPCAnimController m_dialogAnimNPC;
    public int m_dialogAnimIdx;
    public AnimationClip m_facialAnimation;
    public float m_facialAnimationCrossFade;

    public override ActionTaskType GetTaskType()
    {
        return ActionTaskType.DialogAnimation;
    }
    public override string GetTaskIconPath()
    {
        return "Assets/Gizmos/CES/ces_action_dialog_anim.png";
    }
    public static new string GetCategorizedType()
    {
        return CES2Object.GetTaskCategoryName(CESTaskCategory.Animation) + "/" + CES2Action.GetTaskTypeName(ActionTaskType.DialogAnimation);
    }

    public override void AddReferences(CES2Object theObject, ref List<CESReferenceObject> referenceList)
    {
        m_dialogAnimNPC = theObject.ValidateCESMapping<NPCAnimController>("m_dialogAnimNPC", m_dialogAnimNPC);
        if (m_dialogAnimNPC)
        {
            referenceList.Add(new CESReferenceObject(m_dialogAnimNPC.gameObject, CESObjectType.Action));
        }
    }
    public override void Init(CES2Action parent)
    {
        base.Init(parent);

        if (m_dialogAnimNPC)
        {
            m_dialogAnimNPC.AnimStateChanged += new BasicAnimation.AnimStateChangeHandler(OnAnimationStateEvent);
        }
    }
    public override void Term()
    {
        base.Term();
        if (m_dialogAnimNPC)
        {
            // A new delegate for the same instance and method compares equal, so this removes the
            // handler added in Init.
            m_dialogAnimNPC.AnimStateChanged -= new BasicAnimation.AnimStateChangeHandler(OnAnimationStateEvent);
        }
    }

    public override void DoWork()
    {
        if (m_dialogAnimNPC)
        {
            // The index is sent one higher, so an m_dialogAnimIdx of 0 sets CurrentDialog to 1.
            m_dialogAnimNPC.SetAnimInteger("CurrentDialog", m_dialogAnimIdx + 1);
            m_dialogAnimNPC.SetAnimFlag("Dialog", true);
            // m_facialAnimation must be assigned whenever the NPC has an Animation component,
            // since its name is read here.
            if (m_dialogAnimNPC.GetComponent<Animation>() != null)
            {
                // A positive cross-fade time blends into the clip over that many seconds; zero or
                // less plays it at once.
                if (m_facialAnimationCrossFade > 0)
                {
                    m_dialogAnimNPC.GetComponent<Animation>().CrossFade(m_facialAnimation.name, m_facialAnimationCrossFade);
                }
                else
                {
                    m_dialogAnimNPC.GetComponent<Animation>().Play(m_facialAnimation.name);
                }
            }
            if (!m_waitForClipCompletion)
            {
                m_parent.ActionCompleted = true;
            }
        }
    }
    private void OnAnimationStateEvent(BasicAnimation anim, AnimStateArgs args)
    {
        // Completion needs all of these: the system and the action are active, the event comes
        // from this NPC, the state hash matches the configured state name, and the change is an
        // exit transition.
        if (m_parent.IsSystemActive && m_parent.IsActivated && anim == m_dialogAnimNPC && args.m_animHash == Animator.StringToHash(m_animCompletionStateName) &&
    args.m_changeType == AnimStateChangeType.ExitTransition)
        {
            m_parent.ActionCompleted = true;
        }
    }
    public override void OnInterrupt()
    {
        base.OnInterrupt();

        if (m_dialogAnimNPC)
        {
            // An interrupt pushes the NPC toward idle through the ForceIdle animator flag.
            m_dialogAnimNPC.SetAnimFlag("ForceIdle", true);
        }
    }

    public override bool UsesProgressBar()
    {
        // Shown only while the task is waiting for the clip and has not yet finished.
        return m_parent.IsActivated && !m_parent.ActionCompleted && m_waitForClipCompletion;
    }
    public override float ProgressBarPct
    {
        get
        {
            if (m_dialogAnimNPC != null)
            {
                return m_dialogAnimNPC.CurrentStateElapsedPct;
            }
            else
            {
                return 0;
            }
        }
    }
}
