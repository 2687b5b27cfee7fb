/*
 * Builds small scenes of a girl and interactive box triggers, then drives her through the virtual
 * gamepad to check each kind of interaction: activating with locators, pushing a crate, digging,
 * eating, collecting and holding on against the wind. Girl and Interactive build objects through
 * Engine.Build, and Pad joins the touch pad as the player's device. Hold sets or clears an action
 * in VirtualGamepad.InputState, a static state that persists across frames until changed. Press
 * holds an action for exactly one frame. Each test calls Boot.Start, then Pad, then builds its
 * objects, and steps frames with Boot.Frames before reading the results.
 */
using System.Collections.Generic;
using UnityEngine;
using NeverAlone.Mobile;
using Xunit;

namespace NeverAlone.Tests
{
    public class InteractionTests
    {
        // The girl as a level holds her: on the ground, facing +X, with her capsule, her
        // controllers and the interaction behaviours.
        internal static GirlAnimController Girl(Vector3 at, RuntimeAnimatorController controller = null, System.Action<GameObject> more = null)
        {
            // Set inside the build callback and returned after Engine.Build.
            GirlAnimController girl = null;
            Engine.Build(() =>
            {
                GameObject ground = new GameObject("Ground");
                ground.AddComponent<BoxCollider>().size = new Vector3(40f, 1f, 4f);
                // The box is 1 tall and centred at y -0.5, so its top face is at y 0, where she
                // stands.
                ground.transform.position = new Vector3(0f, -0.5f, 0f);

                GameObject go = new GameObject("Nuna");
                go.tag = "CanTrigger";
                go.layer = LayerMask.NameToLayer("Characters");
                go.transform.position = at;
                // Turning 90° about Y turns Unity's forward (+Z) into +X.
                go.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
                CapsuleCollider capsule = go.AddComponent<CapsuleCollider>();
                // Raising the centre by 1 puts the capsule's bottom on her feet at y 0, assuming
                // the default height of 2.
                capsule.center = new Vector3(0f, 1f, 0f);
                capsule.radius = 0.3f;
                // Kinematic, so gravity and collisions do not move her; the tests move her by
                // setting her position directly.
                go.AddComponent<Rigidbody>().isKinematic = true;
                go.AddComponent<ActorController>();
                // Every test here passes no controller, so she has no Animator.
                if (controller != null)
                    go.AddComponent<Animator>().runtimeAnimatorController = controller;
                // Runs before GirlAnimController and the interaction components are added, so
                // whatever it adds is already on her when they arrive.
                if (more != null)
                    more(go);
                girl = go.AddComponent<GirlAnimController>();
                go.AddComponent<ActorInteraction>();
                go.AddComponent<ActivateBehavior>();
            });
            return girl;
        }

        // The player's touch pad, joined to the session as the master user's device.
        internal static void Pad()
        {
            // The input state is static and outlives a test, so actions held by an earlier test
            // are cleared first.
            VirtualGamepad.InputState.Reset();
            Game.Acquire<InputSystem>().InputInterface.AddDeviceEx(new VirtualGamepadInputDevice(), false);
            Game.Acquire<SessionManager>().AddUser(2);
            // The pad drops held actions as it hides in its first frame.
            Boot.Frames(1);
        }

        internal static void Hold(InputAction.Action action, bool held)
        {
            if (held)
                VirtualGamepad.InputState.SetAction(action);
            else
                VirtualGamepad.InputState.ClearAction(action);
        }

        /// <summary>
        /// Releases after one frame, so the next frame sees the action up again.
        /// </summary>
        internal static void Press(InputAction.Action action)
        {
            Hold(action, true);
            Boot.Frames(1);
            Hold(action, false);
        }

        // An object that offers an interaction through a box trigger around it.
        internal static InteractionTrigger Interactive(string name, Vector3 at, InteractionType type)
        {
            InteractionTrigger trigger = null;
            Engine.Build(() =>
            {
                GameObject go = new GameObject(name);
                go.layer = LayerMask.NameToLayer("Triggers");
                go.transform.position = at;
                // A default box collider is one unit on each side, and the transform's scale
                // enlarges it.
                go.AddComponent<BoxCollider>().isTrigger = true;
                trigger = go.AddComponent<InteractionTrigger>();
                // The field is a bit mask, set here to the single bit at ActorType.Anything's
                // position.
                trigger.m_exclusiveToActorType = (ActorType)(1 << (int)ActorType.Anything);
                trigger.m_interactionType = type;
            });
            return trigger;
        }

        [Fact]
        public void InteractPicksTheNearestObjectMovesToItsLocatorAndActivatesIt()
        {
            Boot.Start();
            Pad();
            GirlAnimController girl = Girl(Vector3.zero);
            InteractionTrigger near = Interactive("Lever", new Vector3(0.8f, 0.5f, 0f), InteractionType.Activate);
            InteractionTrigger far = Interactive("Bell", new Vector3(1.2f, 0.5f, 0f), InteractionType.Activate);
            // With scale 2 the boxes span x -0.2 to 1.8 (lever) and 0.2 to 2.2 (bell), so both
            // overlap her capsule, which reaches x 0.3.
            near.transform.localScale = far.transform.localScale = new Vector3(2f, 2f, 2f);
            near.m_interactionDuration = 0.5f;
            GameObject locator = new GameObject("Locator");
            locator.transform.position = new Vector3(0.5f, 0.6f, 0f);
            // The locator is at (0.5, 0.6, 0), above the ground.
            near.m_dynamicLocators.Add(locator.transform);

            var updates = new List<GameObject>();
            // Records the sender of each update, one per trigger she enters.
            GameEventManager.Instance.Subscribe((e, s, a) => updates.Add(s), GameEvent.ActorInteractiveObjectsUpdated);
            ActivateBehavior activate = girl.GetComponent<ActivateBehavior>();
            var activated = new List<GameObject>();
            activate.ObjectActivated += (b, args) => activated.Add(args.m_object);
            ActorInteraction interaction = girl.GetComponent<ActorInteraction>();

            Boot.Frames(3);
            Assert.Equal(2, interaction.NumInteractiveObjects);
            Assert.Equal(new[] { girl.gameObject, girl.gameObject }, updates);

            Press(InputAction.Action.Interact);
            // The activation shows up in the frame after the press.
            Boot.Frames(1);
            // The lever wins because its centre is at x 0.8, nearer than the bell's at 1.2.
            Assert.Equal(new[] { near.gameObject }, activated);
            Assert.Same(near.gameObject, interaction.CurrentInteractiveObject);
            Assert.True(activate.enabled);
            // The locator is put on the ground below it.
            Assert.Equal(new Vector3(0.5f, 0f, 0f), activate.FinalPosition);

            Boot.Frames(20);
            // She has walked to the locator's x of 0.5, to within 0.01.
            Assert.InRange(girl.transform.position.x, 0.49f, 0.51f);
            Assert.True(interaction.IsInteracting());
            Boot.Frames(10);
            // After the 0.5 s interaction duration and the 30 frames stepped, the interaction has
            // ended.
            Assert.False(interaction.IsInteracting());
            Assert.False(activate.enabled);
            Assert.Null(interaction.CurrentInteractiveObject);

            // An explicit locator with only its backward side set serves her facing forward too.
            near.m_locatorType = InteractionLocatorType.Explicit;
            near.m_locatorBackward = locator.transform;
            Press(InputAction.Action.Interact);
            Boot.Frames(1);
            Assert.Equal(new[] { near.gameObject, near.gameObject }, activated);
            // Unlike the dynamic locator, the explicit one is used as is, with its height of 0.6
            // kept.
            Assert.Equal(locator.transform.position, activate.FinalPosition);
        }

        [Fact]
        public void HoldingInteractIntoACrateStartsAPushUntilLetGoButNotAnActivationThatRefusesHolds()
        {
            Boot.Start();
            Pad();
            GirlAnimController girl = Girl(Vector3.zero);
            girl.gameObject.AddComponent<PushPullBehavior>();
            ActivateBehavior activate = girl.GetComponent<ActivateBehavior>();
            // Only activation refuses holds; the push behaviour keeps its default.
            activate.m_buttonHoldCanInitiate = false;
            ActorInteraction interaction = girl.GetComponent<ActorInteraction>();
            InteractionTrigger lever = Interactive("Lever", new Vector3(0.8f, 0.5f, 0f), InteractionType.Activate);
            // The crate is ten units beyond the lever, so she is only ever in one of their
            // triggers.
            InteractionTrigger crate = Interactive("Crate", new Vector3(10.8f, 0.5f, 0f), InteractionType.PushPull);
            int activations = 0;
            activate.ObjectActivated += (b, args) => ++activations;

            // She holds interact, then stands in the lever's trigger: a hold may not pull it.
            girl.transform.position = new Vector3(-5f, 0f, 0f);
            // The hold starts at x -5, outside the lever's trigger, so entering the trigger while
            // still holding is not a fresh press.
            Hold(InputAction.Action.Interact, true);
            Boot.Frames(2);
            girl.transform.position = Vector3.zero;
            Boot.Frames(2);
            Assert.Equal(1, interaction.NumInteractiveObjects);
            Boot.Frames(5);
            Assert.Equal(0, activations);
            Assert.False(interaction.IsInteracting());

            // Still holding, at the crate: the push starts, and the crate keeps its distance as
            // she walks.
            girl.transform.position = new Vector3(10f, 0f, 0f);
            Boot.Frames(5);
            Assert.Same(crate.gameObject, interaction.CurrentInteractiveObject);
            // Holding Horizontal walks her along +X, the way she faces, pushing the crate ahead.
            Hold(InputAction.Action.Horizontal, true);
            Boot.Frames(25);
            Hold(InputAction.Action.Horizontal, false);
            float walked = girl.transform.position.x - 10f;
            Assert.True(walked > 0.5f);
            // The crate keeps its starting gap of 0.8 to within three decimals, moving by as much
            // as she walked.
            Assert.Equal(10.8f + walked, crate.transform.position.x, 3);

            Hold(InputAction.Action.Interact, false);
            // A single frame after letting go ends the push and disables the behaviour.
            Boot.Frames(1);
            Assert.False(interaction.IsInteracting());
            Assert.False(girl.GetComponent<PushPullBehavior>().enabled);
        }

        [Fact]
        public void TheGirlDigsConsumesCollectsAndHoldsOnAgainstTheWindAsEachObjectAsks()
        {
            Boot.Start();
            Pad();
            GirlAnimController girl = Girl(Vector3.zero, null, go =>
            {
                go.AddComponent<Inventory>();
                go.AddComponent<DigBehavior>();
                // A short consume time lets the berries be eaten within the 15 frames stepped
                // after the press.
                go.AddComponent<ConsumableBehavior>().m_consumeDuration = 0.2f;
                go.AddComponent<CollectibleBehavior>();
                go.AddComponent<WindGrabBehavior>();
            });
            ActorInteraction interaction = girl.GetComponent<ActorInteraction>();
            InteractionTrigger drift = Interactive("Snowdrift", new Vector3(0.8f, 0.5f, 0f), InteractionType.Dig);
            MorphGroup dug = drift.gameObject.AddComponent<MorphGroup>();
            // An identity curve from 0 to 1.
            dug.m_SliderCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            InteractionTrigger berry = Interactive("Berries", new Vector3(10.8f, 0.5f, 0f), InteractionType.Consumable);
            InteractionTrigger charm = Interactive("Charm", new Vector3(20.8f, 0.5f, 0f), InteractionType.Collectible);
            InteractionTrigger post = Interactive("Post", new Vector3(30.8f, 0.5f, 0f), InteractionType.WindGrab);
            // Two frames let her trigger register the drift before interact is pressed.
            Boot.Frames(2);

            // Digging lasts while interact is held, at half the drift a second.
            Hold(InputAction.Action.Interact, true);
            Boot.Frames(51);
            Hold(InputAction.Action.Interact, false);
            // About one second of digging at half a drift per second; the lower bound leaves slack
            // for the frames before digging starts.
            Assert.InRange(dug.GetValue(), 0.45f, 0.5f);
            Boot.Frames(1);
            Assert.False(interaction.IsInteracting());

            // The berries are eaten up after a while.
            girl.transform.position = new Vector3(10f, 0f, 0f);
            Boot.Frames(2);
            Press(InputAction.Action.Interact);
            Boot.Frames(5);
            Assert.True(interaction.IsInteracting());
            Boot.Frames(10);
            // Unity's == treats a destroyed object as null even though the reference is not, which
            // Assert.Null would not see.
            Assert.True(berry == null);
            Assert.False(interaction.IsInteracting());

            // The charm goes into her inventory and her hand at once.
            girl.transform.position = new Vector3(20f, 0f, 0f);
            Boot.Frames(2);
            Press(InputAction.Action.Interact);
            Boot.Frames(1);
            Assert.Same(charm.gameObject, girl.GetComponent<Inventory>().GetItem());
            Assert.Same(girl.transform, charm.transform.parent);
            Assert.False(interaction.IsInteracting());

            // Holding the post, the wind does not move her; letting go it may again.
            girl.transform.position = new Vector3(30f, 0f, 0f);
            Boot.Frames(2);
            Hold(InputAction.Action.Interact, true);
            Boot.Frames(2);
            Assert.False(girl.AllowWindDrift);
            // Shifts her 0.5 along X by hand; one frame later she is back at x 30, held by the
            // post.
            girl.transform.position += new Vector3(0.5f, 0f, 0f);
            Boot.Frames(1);
            Assert.Equal(30f, girl.transform.position.x, 3);
            Hold(InputAction.Action.Interact, false);
            Boot.Frames(1);
            Assert.True(girl.AllowWindDrift);
            Assert.False(interaction.IsInteracting());
        }
    }
}
