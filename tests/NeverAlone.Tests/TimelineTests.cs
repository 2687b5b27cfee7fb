/*
 * Builds cinematic timelines in code and checks when their events fire. Line turns pairs of
 * parameter name and time into a timeline. A timeline with an empty callback parameter plays as
 * soon as its cinematic starts; one with a callback waits for OnNotify with that name. A trigger
 * volume, or the start-on-load flag once a player exists, activates the cinematic.
 * CinematicEventFired then reports each event, which the first test tags with the frame it fired
 * in.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace NeverAlone.Tests
{
    public class TimelineTests
    {
        // A timeline as the editor saves it, with its events (parameter name at time).
        static CinematicTimeline Line(string callback, params object[] events)
        {
            var line = new CinematicTimeline { CallbackParameter = callback };
            // The event list is set before any AddEvent call, which adds to it.
            MenuPrefabs.Set(line, "m_eventList", new List<CinematicEvent>());
            for (int i = 0; i < events.Length; i += 2)
                line.AddEvent(new CinematicEvent { ParameterName = (string)events[i], EventTime = (float)events[i + 1] });
            return line;
        }

        [Fact]
        public void ATimelineTriggerStartsTheCinematicWhoseEventsFireWhenDue()
        {
            Boot.Start();
            GameObject girl = WorldScene.Player(ActorType.Girl, new Vector3(-10f, 0f, 0f));
            CinematicTimelineObject cinematic = new GameObject("Cinematic").AddComponent<CinematicTimelineObject>();
            cinematic.m_cesSystem = new GameObject("CinematicScript").AddComponent<CauseAndEffectSystem>();
            // The raven at half a second, the drum and the song together at one; the wolf's howl
            // waits for the wolf.
            cinematic.AddTimeline(Line("", "Raven", 0.5f, "Drum", 1f, "Song", 1f));
            cinematic.AddTimeline(Line("Wolf", "Howl", 0.2f));
            var fired = new List<string>();
            cinematic.CinematicEventFired += (t, a) => fired.Add(a.m_parameterName + "@" + a.m_time + " frame " + Time.frameCount);
            // The 2-unit volume at the origin reacts to the girl, who starts 10 units away, so the
            // cinematic stays off until she is moved in.
            CinematicTimelineTrigger trigger = WorldScene.Volume<CinematicTimelineTrigger>(Vector3.zero, new Vector3(2f, 2f, 2f), ActorType.Girl);
            trigger.m_timelineObject = cinematic;
            Boot.Frames(2);
            Assert.False(cinematic.IsActivated);

            girl.transform.position = Vector3.zero;
            Boot.Frames(1);
            Assert.True(cinematic.IsActivated);
            Assert.True(cinematic.m_cesSystem.IsActive);
            // After 0.6 seconds only the raven, due at 0.5, has fired.
            Engine.Run(0.6f, Boot.Dt);
            Assert.Single(fired);
            Assert.StartsWith("Raven@0.5", fired[0]);
            Engine.Run(0.5f, Boot.Dt);
            Assert.Equal(3, fired.Count);
            Assert.StartsWith("Drum@1", fired[1]);
            Assert.StartsWith("Song@1", fired[2]);
            // Drum and Song share the time 1, yet their frame suffixes differ, so two events due
            // together fire in separate frames.
            Assert.NotEqual(fired[1].Substring(fired[1].IndexOf(" frame")), fired[2].Substring(fired[2].IndexOf(" frame")));

            // The wolf comes: its timeline starts from now.
            cinematic.OnNotify("Wolf");
            // The wolf's timeline counts from the notify: nothing after 0.1 seconds, then the howl
            // by 0.3, past its 0.2.
            Engine.Run(0.1f, Boot.Dt);
            Assert.Equal(3, fired.Count);
            Engine.Run(0.2f, Boot.Dt);
            Assert.Equal(4, fired.Count);
            Assert.StartsWith("Howl@0.2", fired[3]);
            // Not complete right after the last event; a further 0.8 seconds completes it.
            Assert.False(cinematic.IsComplete);
            Engine.Run(0.8f, Boot.Dt);
            Assert.True(cinematic.IsComplete);
            WorldScene.NoExceptions();
        }

        [Fact]
        public void ACinematicSetToStartOnLoadWaitsForThePlayersAndMayRestoreTheTimeScale()
        {
            Boot.Start();
            CinematicTimelineObject cinematic = new GameObject("Cinematic").AddComponent<CinematicTimelineObject>();
            cinematic.m_activateOnLevelLoad = true;
            cinematic.m_resetTimeScaleOnEvent = true;
            cinematic.AddTimeline(Line("", "Dawn", 0.1f));
            int resets = 0;
            cinematic.TimeScaleResetOccurred += () => ++resets;
            // Five frames with no player leave the start-on-load cinematic waiting.
            Boot.Frames(5);
            Assert.False(cinematic.IsActivated);

            WorldScene.Player(ActorType.Girl, Vector3.zero);
            // Slowed to half speed before the start; the event at 0.1, with
            // m_resetTimeScaleOnEvent set, brings it back to 1 and raises TimeScaleResetOccurred
            // once.
            Time.timeScale = 0.5f;
            Boot.Frames(1);
            Assert.True(cinematic.IsActivated);
            Engine.Run(0.3f, Boot.Dt);
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(1, resets);
            WorldScene.NoExceptions();
        }
    }
}
