/*
 * Tests the object actions. One script pushes, spins and unfreezes bodies, attaches, relayers,
 * destroys, hides and disables, spawns, teleports, moves, rotates, turns, and drives along a
 * spline. It also switches spirit platforms, walkers, currents and a capture trigger. Make and
 * Body build the targets, and OnObject points an action at the object set in its task rather than
 * at a player. After two frames the instant results are checked; RunUntil then waits for the timed
 * actions and their end states are checked. The second test checks which objects a disable action
 * hides, and which ObjectDisabled events it raises, when the subject is a player.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace NeverAlone.Tests
{
    public class CesObjectTaskTests
    {
        static T Make<T>(string name, Vector3 position) where T : Component
        {
            // Positions the new GameObject before adding T.
            GameObject go = new GameObject(name);
            go.transform.position = position;
            return go.AddComponent<T>();
        }

        static Rigidbody Body(string name)
        {
            Rigidbody body = Make<Rigidbody>(name, Vector3.zero);
            body.useGravity = false;
            return body;
        }

        // An action on the object mapped in its task rather than on a player.
        static CES2Action OnObject(CesScript script, CESActionTask task)
        {
            CES2Action action = script.Action(task);
            action.m_subjectType = CESSubjectType.Other;
            return action;
        }

        [Fact]
        public void AScriptPushesSpinsAttachesMovesTurnsSpawnsAndSwitchesObjects()
        {
            Boot.Start();
            CesScript script = new CesScript();

            Rigidbody crate = Body("Crate");
            CES2ActionTaskApplyForce force = script.Task<CES2ActionTaskApplyForce>();
            force.m_applyForceRigidBody = crate;
            force.m_appliedForce = new Vector3(0f, 0f, 2f);
            // The assert expects the crate's velocity to equal this force vector after two frames.
            OnObject(script, force);

            Rigidbody wheel = Body("Wheel");
            CES2ActionTaskApplyTorque torque = script.Task<CES2ActionTaskApplyTorque>();
            torque.m_applyTorqueRigidBody = wheel;
            torque.m_appliedTorque = new Vector3(0f, 10f, 0f);
            torque.m_constantTorque = true;
            // Constant torque for 0.2 s; afterwards the wheel's yaw is expected between 1 and 90
            // degrees.
            torque.m_torqueDuration = 0.2f;
            CES2Action spinning = OnObject(script, torque);

            Rigidbody log = Body("Log");
            CES2ActionTaskRigidBodyKinematics kinematics = script.Task<CES2ActionTaskRigidBodyKinematics>();
            kinematics.m_rigidBody = log;
            // The flag is set false, yet the log is expected to be kinematic after two frames and
            // non-kinematic only once the action completes.
            kinematics.m_isRigidBodyKinematic = false;
            CES2Action dropping = OnObject(script, kinematics);

            AttachmentNodes holder = Make<AttachmentNodes>("Holder", new Vector3(5f, 0f, 0f));
            // The holder's own transform is its node, so the lantern is expected to be parented to
            // it at (5, 0, 0).
            holder.m_nodes.Add(holder.transform);
            Attachment lantern = Make<Attachment>("Lantern", Vector3.zero);
            lantern.m_attachNode = AttachmentNode.Interaction;
            CES2ActionTaskAttachment attach = script.Task<CES2ActionTaskAttachment>();
            attach.m_otherAttachNodes = holder;
            attach.m_attachment = lantern;
            OnObject(script, attach);

            GameObject ghost = new GameObject("Ghost");
            CES2ActionTaskChangeLayer layer = script.Task<CES2ActionTaskChangeLayer>();
            layer.m_layerChangeObject = ghost;
            // The asserts expect the layer named Triggers to resolve to index 10.
            layer.m_layerName = "Triggers";
            script.Action(layer);

            GameObject rubble = new GameObject("Rubble");
            CES2ActionTaskDestroyObject destroy = script.Task<CES2ActionTaskDestroyObject>();
            destroy.m_otherDestroyObject = rubble;
            // Unity's overloaded == reports a destroyed object as null, which the rubble assert
            // relies on.
            OnObject(script, destroy);

            GameObject gate = new GameObject("Gate");
            CES2ActionTaskEnableObject hide = script.Task<CES2ActionTaskEnableObject>();
            hide.m_enableObject = gate;
            // With no other setting, the action is expected to deactivate the gate.
            OnObject(script, hide);

            ScrollingUVs water = Make<ScrollingUVs>("Water", Vector3.zero);
            CES2ActionTaskEnableComponent component = script.Task<CES2ActionTaskEnableComponent>();
            component.m_otherComponentObject = water.transform;
            // The component is named by its type name as a string.
            component.m_componentName = "ScrollingUVs";
            OnObject(script, component);

            MeshRenderer sign = Make<MeshRenderer>("Sign", Vector3.zero);
            CES2ActionTaskEnableRenderer renderer = script.Task<CES2ActionTaskEnableRenderer>();
            renderer.m_rendererObject = sign;
            script.Action(renderer);

            GameObject rock = Engine.CreatePrefab("Rock");
            Transform pile = new GameObject("Pile").transform;
            CES2ActionTaskInstantiateObject spawn = script.Task<CES2ActionTaskInstantiateObject>();
            spawn.m_prefabToInstantiate = rock;
            // The spawned child is matched by a name that starts with Boulder, so a suffix on the
            // name still passes.
            spawn.m_instantiateName = "Boulder";
            spawn.m_instantiatePos = new Vector3(1f, 2f, 3f);
            spawn.m_instantiateParent = pile;
            script.Action(spawn);

            Transform traveller = new GameObject("Traveller").transform;
            Transform mark = new GameObject("Mark").transform;
            mark.position = new Vector3(-4f, 1f, 0f);
            CES2ActionTaskTeleportObject teleport = script.Task<CES2ActionTaskTeleportObject>();
            teleport.m_otherObjectToTeleport = traveller;
            teleport.m_teleportDestination = mark;
            // Destination type Other: the traveller is expected to land on the mark's position.
            teleport.m_teleportDestinationType = CESSubjectType.Other;
            OnObject(script, teleport);

            Transform lift = new GameObject("Lift").transform;
            CES2ActionTaskTranslateObject translate = script.Task<CES2ActionTaskTranslateObject>();
            translate.m_otherObjectToTranslate = lift;
            translate.m_destinationType = CESSubjectType.Girl;
            translate.m_translateDirection = Vector3.up;
            translate.m_translateDistance = 2f;
            // Two units along up over 0.5 s.
            translate.m_translateDuration = 0.5f;
            CES2Action lifting = OnObject(script, translate);

            Transform door = new GameObject("Door").transform;
            CES2ActionTaskRotateObject rotate = script.Task<CES2ActionTaskRotateObject>();
            rotate.m_objectToRotate = door;
            rotate.m_rotateAxis = MathUtils.AxisDirection.Y_Axis;
            rotate.m_rotateAngle = 90f;
            rotate.m_rotateDuration = 0.5f;
            CES2Action opening = OnObject(script, rotate);
            // A hatch lying flat swings a quarter turn about the world's up axis.
            Transform hatch = new GameObject("Hatch").transform;
            hatch.rotation = Quaternion.Euler(90f, 0f, 0f);
            CES2ActionTaskRotateObject swing = script.Task<CES2ActionTaskRotateObject>();
            swing.m_objectToRotate = hatch;
            // World-space rotation. Turning Euler(90, 0, 0) by 90 degrees about world Y gives
            // Euler(90, 90, 0), the rotation asserted within half a degree.
            swing.m_localRotation = false;
            swing.m_rotateAxis = MathUtils.AxisDirection.Y_Axis;
            swing.m_rotateAngle = 90f;
            swing.m_rotateDuration = 0.5f;
            CES2Action swinging = OnObject(script, swing);

            Transform statue = new GameObject("Statue").transform;
            Transform behind = new GameObject("Behind").transform;
            behind.position = new Vector3(0f, 0f, -5f);
            CES2ActionTaskFaceObject face = script.Task<CES2ActionTaskFaceObject>();
            face.m_otherObjectToRotate = statue;
            face.m_faceTowardsObject = behind;
            // Behind sits at (0, 0, -5), straight back from the statue at the origin, so facing it
            // ends at a yaw of 180 degrees.
            face.m_referenceObjType = CESSubjectType.No_Player_Indicated;
            face.m_faceSpeed = 0.3f;
            CES2Action facing = OnObject(script, face);

            PathGuide guide = Make<PathGuide>("Guide", Vector3.zero);
            BezierCurve curve = guide.gameObject.AddComponent<BezierCurve>();
            curve.points.Add(new BezierPoint { position = Vector3.zero });
            // A two-point curve from the origin to (3, 0, 0); at speed 10 the raft is expected at
            // that end point when the action completes.
            curve.points.Add(new BezierPoint { position = new Vector3(3f, 0f, 0f) });
            PathController raft = Make<PathController>("Raft", Vector3.zero);
            raft.MovementMode = PathController.MoveMode.Follow;
            CES2ActionTaskFollowSpline follow = script.Task<CES2ActionTaskFollowSpline>();
            follow.m_otherSplineObject = raft;
            follow.m_splinePathGuide = guide;
            follow.m_splineSpeed = 10f;
            CES2Action rafting = OnObject(script, follow);

            SpiritObject platform = Make<SpiritObject>("Platform", Vector3.zero);
            CES2ActionTaskSpiritPlatform spirit = script.Task<CES2ActionTaskSpiritPlatform>();
            // Activate is expected to leave the platform materialized.
            spirit.m_spiritPlat = platform;
            spirit.m_spiritType = SpiritPlatActionType.Activate;
            script.Action(spirit);

            SpiritWalkerAnimController walker = Make<SpiritWalkerAnimController>("Walker", Vector3.zero);
            CES2ActionTaskSpiritWalkerSpeed walk = script.Task<CES2ActionTaskSpiritWalkerSpeed>();
            walk.m_spiritWalker = walker;
            walk.m_walkSpeed = 2.5f;
            script.Action(walk);

            SurfaceCurrentTrigger current = Make<SurfaceCurrentTrigger>("Current", Vector3.zero);
            CES2ActionTaskFlipCurrent flip = script.Task<CES2ActionTaskFlipCurrent>();
            flip.m_currentTrigger = current;
            // The current's water direction is expected to switch to right-to-left.
            flip.m_direction = GameDirection.RightToLeft;
            script.Action(flip);

            // A ball that the capture trigger holds as soon as physics finds it inside.
            CaptureTrigger capture = Make<CaptureTrigger>("Capture", new Vector3(0f, 10f, 0f));
            // The exclusive type is a bit mask with the bit at Anything's enum value set.
            capture.m_exclusiveToActorType = (ActorType)(1 << (int)ActorType.Anything);
            capture.gameObject.AddComponent<BoxCollider>().isTrigger = true;
            Rigidbody ball = Body("Ball");
            ball.tag = "CanTrigger";
            // 0.2 units from the trigger's centre, so the two unit boxes overlap.
            ball.transform.position = new Vector3(0.2f, 10f, 0f);
            ball.gameObject.AddComponent<BoxCollider>();
            CES2ActionTaskCaptureExpulsion expel = script.Task<CES2ActionTaskCaptureExpulsion>();
            expel.m_captureTrigger = capture;
            script.Action(expel);

            Boot.Frames(2);
            Assert.Equal(new Vector3(0f, 0f, 2f), crate.velocity);
            Assert.True(log.isKinematic);
            Assert.Same(holder.transform, lantern.transform.parent);
            Assert.Equal(new Vector3(5f, 0f, 0f), lantern.transform.position);
            Assert.Equal(10, ghost.layer);
            Assert.True(rubble == null);
            Assert.False(gate.activeSelf);
            Assert.False(water.enabled);
            Assert.False(sign.enabled);
            Transform boulder = Assert.Single(pile.GetComponentsInChildren<Transform>(), t => t.name.StartsWith("Boulder"));
            Assert.Equal(new Vector3(1f, 2f, 3f), boulder.position);
            Assert.Equal(mark.position, traveller.position);
            Assert.True(platform.IsMaterialized);
            Assert.Equal(2.5f, walker.m_walkSpeed);
            Assert.Equal(GameDirection.RightToLeft, current.m_waterDirection);
            Assert.False(capture.IsOccupied);
            // Expelled: the trigger is empty and the ball moves at the trigger's expel velocity.
            Assert.Equal(capture.m_expelVelocity, ball.velocity);

            // One second at most for all seven timed actions.
            Assert.True(CesScript.RunUntil(() => opening.IsComplete && swinging.IsComplete && facing.IsComplete && lifting.IsComplete && rafting.IsComplete && dropping.IsComplete && spinning.IsComplete, 1f));
            Assert.False(log.isKinematic);
            Assert.InRange(wheel.transform.eulerAngles.y, 1f, 90f);
            // The frame that reaches the distance moves no further.
            Assert.InRange(lift.position.y, 1.85f, 2f);
            Assert.Equal(90f, door.eulerAngles.y, 2);
            Assert.InRange(Quaternion.Angle(Quaternion.Euler(90f, 90f, 0f), hatch.rotation), 0f, 0.5f);
            Assert.Equal(180f, statue.eulerAngles.y, 2);
            Assert.Equal(new Vector3(3f, 0f, 0f), raft.transform.position);
        }
        [Fact]
        public void DisablingAPlayerNamesThePlayerAndAMissingPlayerStopsNoOtherObject()
        {
            Boot.Start();
            List<GameObject> disabled = new List<GameObject>();
            // Records the instigator of each ObjectDisabled event, in the order raised.
            GameEventManager.Instance.Subscribe((e, instigator, args) => disabled.Add(instigator), GameEvent.ObjectDisabled);
            GameObject fox = CesScript.Player(ActorType.Companion);
            CesScript script = new CesScript();
            CES2ActionTaskEnableObject hideFox = script.Task<CES2ActionTaskEnableObject>();
            // Companion subject with no object set: the fox itself is expected to be hidden.
            script.Action(hideFox).m_subjectType = CESSubjectType.Companion;
            // The girl is not spawned; the object set on the task is not hers.
            CES2ActionTaskEnableObject hideGirl = script.Task<CES2ActionTaskEnableObject>();
            hideGirl.m_enableObject = new GameObject("Shawl");
            script.Action(hideGirl).m_subjectType = CESSubjectType.Girl;
            GameObject gate = new GameObject("Gate");
            CES2ActionTaskEnableObject hideGate = script.Task<CES2ActionTaskEnableObject>();
            hideGate.m_enableObject = gate;
            OnObject(script, hideGate);

            Boot.Frames(2);
            Assert.False(fox.activeSelf);
            Assert.False(gate.activeSelf);
            // Exactly two events, fox then gate; the shawl raises none and stays active.
            Assert.Equal(new[] { fox, gate }, disabled);
        }
    }
}
