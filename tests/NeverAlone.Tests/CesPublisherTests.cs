/*
 * Tests how publishers drive the tasks subscribed to them. A test-only publisher task returns
 * whatever value is set on it, so a test can change the published value between frames. Helpers
 * wrap that task in a publisher, and build a variable-setting action subscribed by id to a given
 * publisher with a chosen update method. The tests cover a formula combining its master
 * publisher's value, a light's intensity scrubbed by a publisher, a force and a torque scaled by
 * one, and a lighting duration scaled by one.
 */
using UnityEngine;
using Xunit;

namespace NeverAlone.Tests
{
    // A level's publisher task, which none of the game's files holds: it publishes the value set
    // on it.
    class PublishedValue : CESPublisherTask
    {
        public float m_value;

        /// <summary>
        /// The tests change m_value between frames and expect the subscribed tasks to follow within
        /// a frame or two.
        /// </summary>
        public override float PublishValue()
        {
            return m_value;
        }
    }

    public class CesPublisherTests
    {
        static VariableDatabase Variables { get { return Game.Acquire<VariableDatabase>(); } }

        static CES2Publisher Publisher(CesScript script, float value)
        {
            // Made directly rather than through CesScript.Add, so the caller decides whether it
            // joins the system's objects or a formula's own publishers, and where its id comes
            // from.
            CES2Publisher publisher = new CES2Publisher("Publisher", script.System);
            publisher.Task = script.Task<PublishedValue>();
            ((PublishedValue)publisher.Task).m_value = value;
            return publisher;
        }

        static CES2Action SetVariable(CesScript script, string key, VarType type, float value, int publisher, PublisherUpdateMethod method)
        {
            CES2ActionTaskVariableDB task = script.Task<CES2ActionTaskVariableDB>();
            task.m_varKey = key;
            task.m_varType = type;
            // Both fields are set so one helper serves integer and float variables; the cast
            // truncates, so 5.5 would give 5.
            task.m_varIntVal = (int)value;
            task.m_varFloatVal = value;
            CES2Action action = script.Action(task);
            // Subscribes the task's "Value" field to the publisher with the given id; the update
            // method decides how the published value combines with the value set here.
            action.m_subscriptionPairings.Add(new SubscriptionPairing("Value", publisher, method));
            return action;
        }

        [Fact]
        public void AFormulaFeedsItsMasterPublishersValueToTheSubscribedTasks()
        {
            Boot.Start();
            CesScript script = new CesScript();
            // The formula publishes three times its master publisher's 2, plus 1.
            CES2Formula formula = script.Add(new CES2Formula("Formula", script.System));
            formula.m_scale = 3f;
            formula.m_offset = 1f;
            // Added to the formula but never subscribed to, so its 100 must not reach the result.
            CES2Publisher unused = Publisher(script, 100f);
            unused.m_cesID = formula.NextPublisherID++;
            formula.AddPublisher(unused);
            CES2Publisher master = Publisher(script, 2f);
            master.m_cesID = formula.NextPublisherID++;
            formula.AddPublisher(master);
            // Only the master is subscribed, so the formula publishes 3 × 2 + 1 = 7.
            formula.AddSubscription(master.m_cesID);
            // Each action starts from 5 and takes the formula's 7: Override gives 7, Scaled gives
            // 5 × 7 = 35, Additive gives 5 + 7 = 12.
            SetVariable(script, "override", VarType.Float, 5f, formula.m_cesID, PublisherUpdateMethod.Override);
            SetVariable(script, "scaled", VarType.Integer, 5f, formula.m_cesID, PublisherUpdateMethod.Scaled);
            SetVariable(script, "added", VarType.Float, 5f, formula.m_cesID, PublisherUpdateMethod.Additive);

            // A light's intensity scrubbed by a publisher of its own.
            CES2Publisher scrub = script.Add(Publisher(script, 0.25f));
            Light light = new GameObject("Light").AddComponent<Light>();
            light.intensity = 0f;
            CES2ActionTaskLighting lighting = script.Task<CES2ActionTaskLighting>();
            lighting.m_light = light;
            lighting.m_lightingIntensity = 2f;
            lighting.m_lightingIntensityDuration = 1f;
            lighting.m_lightingIntensityCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            CES2Action lights = script.Action(lighting);
            // The scrub percentage overrides the action's progress, so on the linear curve the
            // intensity follows the publisher: 2 × 0.25 = 0.5, later 2 × 0.75 = 1.5.
            lights.m_subscriptionPairings.Add(new SubscriptionPairing(CESActionTask.SCRUB_PERCENTAGE_NAME, scrub.m_cesID, PublisherUpdateMethod.Override));

            Boot.Frames(2);
            Assert.Equal(7f, Variables.GetFloatValue("override"));
            Assert.Equal(35, Variables.GetIntValue("scaled"));
            Assert.Equal(12f, Variables.GetFloatValue("added"));
            Assert.Equal(0.5f, light.intensity, 3);

            ((PublishedValue)scrub.Task).m_value = 0.75f;
            Boot.Frames(1);
            Assert.Equal(1.5f, light.intensity, 3);
            // Progress held at 0.75 by the publisher leaves the action short of completion, even
            // though the test has run longer than the one-second duration would take on its own.
            Assert.False(lights.ActionCompleted);
        }

        [Fact]
        public void AForceAndATorqueThatRunFollowTheirPublisher()
        {
            Boot.Start();
            CesScript script = new CesScript();
            CES2Publisher strength = script.Add(Publisher(script, 1f));
            Rigidbody body = new GameObject("Sled").AddComponent<Rigidbody>();
            body.useGravity = false;
            CES2ActionTaskApplyForce push = script.Task<CES2ActionTaskApplyForce>();
            push.m_applyForceRigidBody = body;
            push.m_appliedForce = new Vector3(10f, 0f, 0f);
            push.m_constantForce = push.m_perpetualForce = true;
            CES2Action pushing = script.Action(push);
            pushing.m_subjectType = CESSubjectType.Other;
            // Scaled: the applied force is the 10 set on the task times the published 1, and drops
            // to zero when the publisher does; the torque works the same way.
            pushing.m_subscriptionPairings.Add(new SubscriptionPairing("Force", strength.m_cesID, PublisherUpdateMethod.Scaled));
            CES2ActionTaskApplyTorque spin = script.Task<CES2ActionTaskApplyTorque>();
            spin.m_applyTorqueRigidBody = body;
            spin.m_appliedTorque = new Vector3(0f, 10f, 0f);
            spin.m_constantTorque = spin.m_perpetualTorque = true;
            CES2Action spinning = script.Action(spin);
            spinning.m_subjectType = CESSubjectType.Other;
            spinning.m_subscriptionPairings.Add(new SubscriptionPairing("Torque", strength.m_cesID, PublisherUpdateMethod.Scaled));

            Boot.Frames(5);
            Assert.True(body.velocity.x > 0f);
            Assert.True(WorldScene.Get<Vector3>(body, "m_angularVelocity").y > 0f);
            // The publisher drops to nothing, and so do the force and the torque.
            ((PublishedValue)strength.Task).m_value = 0f;
            // Two frames let the zero value reach both tasks; the captured velocities must then
            // hold for five more frames, since nothing pushes the body and gravity is off.
            Boot.Frames(2);
            Vector3 velocity = body.velocity, spinRate = WorldScene.Get<Vector3>(body, "m_angularVelocity");
            Boot.Frames(5);
            Assert.Equal(velocity.x, body.velocity.x, 3);
            Assert.Equal(spinRate.y, WorldScene.Get<Vector3>(body, "m_angularVelocity").y, 3);
        }

        [Fact]
        public void AScaledDurationScalesTheDurationSetOnTheTask()
        {
            Boot.Start();
            CesScript script = new CesScript();
            CES2Publisher twice = script.Add(Publisher(script, 2f));
            Light light = new GameObject("Light").AddComponent<Light>();
            light.intensity = 0f;
            CES2ActionTaskLighting lighting = script.Task<CES2ActionTaskLighting>();
            lighting.m_light = light;
            lighting.m_lightingIntensity = 1f;
            lighting.m_lightingIntensityDuration = 0.5f;
            lighting.m_lightingIntensityCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            CES2Action lights = script.Action(lighting);
            // Scaled by 2, the 0.5 s duration becomes 1 s, so after 0.5 s the linear curve gives
            // about half of the target 1, and completion comes about half a second later.
            lights.m_subscriptionPairings.Add(new SubscriptionPairing("Intensity Duration", twice.m_cesID, PublisherUpdateMethod.Scaled));

            // One frame first, so the system has started before the timed run begins.
            Boot.Frames(1);
            Engine.Run(0.5f, Boot.Dt);
            Assert.InRange(light.intensity, 0.45f, 0.55f);
            Assert.True(CesScript.RunUntil(() => lights.ActionCompleted, 1f));
            Assert.Equal(1f, light.intensity);
        }
    }
}
