/*
 * Tests a linked set of cinematic tasks. An organizer moves both players onto a mark and takes
 * their control. A cancel action after it teleports them to an exit and hands control back. A
 * timeline is started, notified with a parameter, and then stopped after a delay. Nodes gives each
 * player an interaction node half a metre ahead on local x, and the expected positions on the mark
 * reflect that offset.
 */
using UnityEngine;
using Xunit;

namespace NeverAlone.Tests
{
    public class CesCinematicTaskTests
    {
        // Gives a player its attachment nodes, the interaction node half a metre ahead.
        static void Nodes(GameObject player)
        {
            Transform hand = new GameObject("Interaction").transform;
            hand.parent = player.transform;
            hand.localPosition = new Vector3(0.5f, 0f, 0f);
            // The interaction node is the only entry added to m_nodes here.
            player.AddComponent<AttachmentNodes>().m_nodes.Add(hand);
        }

        [Fact]
        public void AScriptOrganizesThePlayersOnAMarkCancelsTheCinematicAndStartsNotifiesAndStopsATimeline()
        {
            Boot.Start();
            GameObject girl = CesPlayerTaskTests.Girl();
            GameObject fox = CesPlayerTaskTests.Fox();
            Nodes(girl);
            Nodes(fox);
            Transform mark = new GameObject("Mark").transform;
            mark.position = new Vector3(4f, 0f, 0f);
            Transform exit = new GameObject("Exit").transform;
            exit.position = new Vector3(-2f, 1f, 0f);
            CinematicTimelineObject cinematic = new GameObject("Cinematic").AddComponent<CinematicTimelineObject>();
            CinematicTimeline wave = new CinematicTimeline();
            // Matches the notify task's m_cinematicNotifyParam below. This timeline is the one
            // expected to report WasNotified.
            wave.CallbackParameter = "Wave";
            cinematic.AddTimeline(wave);
            Boot.Frames(1);

            CesScript script = new CesScript();
            CES2ActionTaskCinematicOrganizer organize = script.Task<CES2ActionTaskCinematicOrganizer>();
            organize.m_cinematicMark = mark;
            organize.m_cinematicIncludeGirl = true;
            organize.m_cinematicIncludeCompanion = true;
            organize.m_cinematicOrganizingTime = 0.2f;
            organize.m_bypassCharCtrl = true;
            organize.m_playerAutomaton = true;
            CES2Action organizing = script.Action(organize);
            CES2ActionTaskCancelCinematic cancel = script.Task<CES2ActionTaskCancelCinematic>();
            cancel.m_playerTeleport = exit;
            // The cancel action takes the organizer action as its second argument.
            CES2Action cancelling = script.Action(cancel, organizing);
            CES2ActionTaskStartTimeline start = script.Task<CES2ActionTaskStartTimeline>();
            start.m_cinematicTimeline = cinematic;
            CES2ActionTaskNotifyTimeline notify = script.Task<CES2ActionTaskNotifyTimeline>();
            notify.m_cinematicTimeline = cinematic;
            notify.m_cinematicNotifyParam = "Wave";
            CES2Action notifying = script.Action(notify, script.Action(start));
            CES2ActionTaskStopTimeline stop = script.Task<CES2ActionTaskStopTimeline>();
            stop.m_cinematicTimeline = cinematic;
            CES2Action stopping = script.Action(stop, notifying);
            // The 0.2 s pre-delay keeps the stop from firing within the first frames. So three
            // frames in, the timeline is still expected to be activated.
            stopping.m_preDelay = 0.2f;

            Boot.Frames(3);
            // Each player stands so that its interaction node, 0.5 ahead on x, sits on the mark: 4
            // − 0.5 = 3.5.
            Assert.Equal(3.5f, girl.transform.position.x, 3);
            Assert.Equal(3.5f, fox.transform.position.x, 3);
            Assert.True(girl.GetComponent<ActorController>().Bypass);
            Assert.True(fox.GetComponent<CompanionAI>().IsInAutomatonState());
            Assert.True(cinematic.IsActivated);
            Assert.True(wave.WasNotified);

            Assert.True(CesScript.RunUntil(() => cancelling.IsComplete && stopping.IsComplete, 1f));
            Assert.False(cinematic.IsActivated);
            foreach (GameObject player in new[] { girl, fox })
            {
                // The exit is at (-2, 1, 0), and both players are expected 0.1 higher, at y 1.1.
                Assert.Equal(new Vector3(-2f, 1.1f, 0f), player.transform.position);
                Assert.False(player.GetComponent<ActorController>().Bypass);
                Assert.True(player.GetComponent<ActorController>().UseGravity);
                Assert.True(player.GetComponent<PartnerAI>().IsInState(PartnerAI.STATE_FOLLOW));
                Assert.True(player.GetComponent<Animator>().GetBool("ForceIdle"));
            }
        }
    }
}
