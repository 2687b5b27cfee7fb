/*
 * Tests that event tasks complete only on their own trigger: the fox entering the danger-avoidance
 * state, the girl activating the lever, and a cinematic skip. Each trigger is first tried as a
 * near miss, with another AI state and another activated object, and the events must stay open.
 * The true trigger then completes them. The skip button is wired into the UIManager by hand, and
 * the skip is expected to end cinematic mode and hide its prompt.
 */
using UnityEngine;
using UnityEngine.UI;
using NeverAlone.UI;
using Xunit;

namespace NeverAlone.Tests
{
    public class CesEventTaskTests
    {
        [Fact]
        public void EventsTriggerOnAnAIStateChangeAnActivationAndACinematicSkip()
        {
            Boot.Start();
            // The UIManager's cinematic skip button, as its prefab holds it.
            UIManager ui = Game.AcquireComponent<UIManager>();
            GameObject skip = new GameObject("CinematicSkip");
            skip.AddComponent<CanvasGroup>();
            skip.AddComponent<CanvasGroupFadingBehavior>();
            CinematicSkipButton button = skip.AddComponent<CinematicSkipButton>();
            // Fills the UIManager field a prefab would supply, so the skip prompt has a button to
            // show and click.
            MenuPrefabs.Set(ui, "m_cinematicSkipButton", button);
            GameObject girl = CesPlayerTaskTests.Girl();
            ActivateBehavior activate = girl.AddComponent<ActivateBehavior>();
            GameObject fox = CesPlayerTaskTests.Fox();
            InteractionTrigger lever = new GameObject("Lever").AddComponent<InteractionTrigger>();
            InteractionTrigger door = new GameObject("Door").AddComponent<InteractionTrigger>();
            Boot.Frames(1);
            // Cinematic mode is switched on before the script runs; the skip at the end is
            // expected to switch it off.
            GamestateManager.Instance.CinematicMode = true;

            CesScript script = new CesScript();
            CES2EventTaskAIStateChange danger = script.Task<CES2EventTaskAIStateChange>();
            danger.m_AIStateID = PartnerAI.STATE_DANGER_AVOIDANCE;
            danger.m_enteredState = true;
            CES2Event scared = script.Event(danger);
            // Companion subject: the state change is read from the fox's AI.
            scared.m_subjectType = CESSubjectType.Companion;
            CES2EventTaskActivation pulled = script.Task<CES2EventTaskActivation>();
            pulled.m_activatedObject = lever.gameObject;
            CES2Event pulling = script.Event(pulled);
            CES2Event skipped = script.Event(script.Task<CES2EventTaskCinematicSkip>());

            Boot.Frames(2);
            // The fox enters another state; the girl opens the door.
            fox.GetComponent<CompanionAI>().GotoState(PartnerAI.STATE_AUTOMATON);
            activate.Begin(door.gameObject, door);
            Boot.Frames(2);
            Assert.False(scared.IsComplete);
            Assert.False(pulling.IsComplete);

            fox.GetComponent<CompanionAI>().GotoState(PartnerAI.STATE_DANGER_AVOIDANCE);
            // Ends the door activation before the lever's begins.
            activate.End();
            activate.Begin(lever.gameObject, lever);
            Boot.Frames(2);
            Assert.True(scared.IsComplete);
            Assert.True(pulling.IsComplete);

            // Enter shows the skip prompt; a click on it at once is too early, later it skips.
            Input.PressButton("UI_ENTER");
            Boot.Frames(1);
            Assert.True(ui.IsShowingCinematicSkip());
            // Clicked one frame after the prompt appears, which is too early to skip.
            button.onClick.Invoke();
            Boot.Frames(1);
            Assert.False(skipped.IsComplete);
            // A further 0.2 s of frames pass, after which the same click is expected to skip.
            Engine.Run(0.2f, Boot.Dt);
            button.onClick.Invoke();
            Boot.Frames(1);
            Assert.True(skipped.IsComplete);
            Assert.False(GamestateManager.Instance.CinematicMode);
            Assert.False(ui.IsShowingCinematicSkip());
        }
    }
}
