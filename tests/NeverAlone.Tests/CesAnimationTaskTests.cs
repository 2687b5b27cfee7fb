/*
 * Checks CES animation tasks on a girl and an NPC elder. A script sets a layer weight and speed,
 * plays an NPC and a player dialog, sets the playhead once the player dialog ends, and runs hand
 * IK and a look-at. Two frames after the script starts, the immediate effects are checked. The
 * girl's animator is then driven into her dialog and out of it to complete the waiting action and
 * release the playhead, and the IK and look-at are run to their end.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace NeverAlone.Tests
{
    public class CesAnimationTaskTests
    {
        [Fact]
        public void AScriptSetsThePlayheadLayerAndSpeedPlaysDialogsAndMovesHandsAndHead()
        {
            Boot.Start();
            GameObject girl = CesPlayerTaskTests.Girl();
            GirlAnimController girlAnim = girl.GetComponent<GirlAnimController>();
            // Dialog index 0 below is the first name in this list.
            girlAnim.m_dialogStateNames = new List<string> { "Base Layer.Idle", "Base Layer.Dialog1" };
            girlAnim.m_headBone = new GameObject("Head").transform;
            girlAnim.m_headBone.parent = girl.transform;
            Animator girlAnimator = girl.GetComponent<Animator>();
            NPCAnimController elder = null;
            Engine.Build(() =>
            {
                elder = new GameObject("Elder").AddComponent<NPCAnimController>();
                elder.gameObject.AddComponent<Animator>().runtimeAnimatorController = CesScript.Controller();
            });
            Transform rope = new GameObject("Rope").transform;
            rope.position = new Vector3(1f, 1.5f, 0f);
            Transform owl = new GameObject("Owl").transform;
            owl.position = new Vector3(10f, 2f, 0f);
            Boot.Frames(1);

            CesScript script = new CesScript();
            CES2ActionTaskAnimationLayer layer = script.Task<CES2ActionTaskAnimationLayer>();
            layer.m_layerName = "Upper Body";
            layer.m_weight = 0.3f;
            script.Action(layer);
            CES2ActionTaskAnimationSpeed speed = script.Task<CES2ActionTaskAnimationSpeed>();
            speed.m_animSpeed = 2f;
            script.Action(speed);
            CES2ActionTaskDialogAnimation dialog = script.Task<CES2ActionTaskDialogAnimation>();
            dialog.m_dialogAnimNPC = elder;
            dialog.m_dialogAnimIdx = 2;
            script.Action(dialog);
            CES2ActionTaskPlayerDialogAnimation answer = script.Task<CES2ActionTaskPlayerDialogAnimation>();
            answer.m_dialogAnimIdx = 0;
            answer.m_waitForClipCompletion = true;
            // The answer action completes only once the girl has left this state.
            answer.m_animCompletionStateName = "Base Layer.Dialog1";
            CES2Action answering = script.Action(answer);
            // The playhead is set once the girl's dialog has ended.
            CES2ActionTaskAnimPlayhead playhead = script.Task<CES2ActionTaskAnimPlayhead>();
            playhead.m_normalizedTime = 0.5f;
            // The playhead action waits on the answer, so the playhead is set only after her
            // dialog ends.
            script.Action(playhead, answering);
            CES2ActionTaskHandIK hands = script.Task<CES2ActionTaskHandIK>();
            hands.m_leftHandIKObject = rope;
            // The weight ramps from 0 to 1 over 0.2 s, so it is 1 once the action completes.
            hands.m_handIKCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            hands.m_handIKDuration = 0.2f;
            CES2Action reaching = script.Action(hands);
            CES2ActionTaskLookAtPoint look = script.Task<CES2ActionTaskLookAtPoint>();
            look.m_lookAtObjectType = CESSubjectType.Other;
            look.m_lookAtObject = owl;
            // The look-at weight stays at 1 for its 0.2 s.
            look.m_lookAtCurve = AnimationCurve.Linear(0f, 1f, 1f, 1f);
            look.m_lookAtDuration = 0.2f;
            CES2Action looking = script.Action(look);

            Boot.Frames(2);
            Assert.Equal(0.3f, girlAnimator.GetLayerWeight(1));
            Assert.Equal(2f, girlAnimator.speed);
            Animator elderAnimator = elder.GetComponent<Animator>();
            // The elder's index 2 is read back as 3, and the girl's index 0 as 1, one more than
            // each index.
            Assert.Equal(3, elderAnimator.GetInteger("CurrentDialog"));
            Assert.True(elderAnimator.GetBool("Dialog"));
            Assert.Equal(1, girlAnimator.GetInteger("CurrentDialog"));
            Assert.True(girlAnim.DoManualHandIK);

            // The controller plays the girl's dialog, then leaves it for idle.
            girlAnimator.Play("Dialog1");
            Boot.Frames(2);
            // While Dialog1 plays, the answer stays incomplete; cross-fading to Idle completes it.
            Assert.False(answering.IsComplete);
            girlAnimator.CrossFade("Idle", 0.5f);
            Boot.Frames(2);
            Assert.True(answering.IsComplete);
            // The playhead at 0.5 is applied when the answer completes, so a few frames later the
            // normalized time is between 0.5 and 0.6.
            Assert.InRange(girlAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime, 0.5f, 0.6f);

            Assert.True(CesScript.RunUntil(() => reaching.IsComplete && looking.IsComplete, 1f));
            Assert.Equal(rope.position, girlAnim.ManualHandIKPositionLeft);
            Assert.Equal(1f, girlAnim.ManualHandIKWeightLeft);
            // The head bone must face the owl to within 1°.
            Assert.True(Vector3.Angle(girlAnim.m_headBone.forward, owl.position - girlAnim.m_headBone.position) < 1f);
        }
    }
}
