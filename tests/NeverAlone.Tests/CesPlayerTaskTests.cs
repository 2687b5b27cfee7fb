/*
 * Tests the player actions against a girl and a fox built with the components their spawners
 * leave. Act adds a configured task for one player subject. A single script then switches
 * abilities, input, motion, swimming, stance, costume, damage and endurance. After three frames
 * each change is read back from the anim controllers, ActorController, GamestateManager and health
 * manager, and then the timed walk and swim turn are awaited. The last test checks that the fox
 * boy writes its encourage parameters to its Animator.
 */
using UnityEngine;
using Xunit;

namespace NeverAlone.Tests
{
    public class CesPlayerTaskTests
    {
        // The two players as their spawners leave them.
        internal static GameObject Girl()
        {
            // The girl gets costume and endurance components that the fox lacks; both helpers are
            // also used by the event tests.
            return CesScript.Player(ActorType.Girl, typeof(Animator), typeof(ActorController), typeof(GirlAnimController), typeof(PartnerAI), typeof(Health), typeof(PlayerCostume), typeof(Endurance));
        }

        internal static GameObject Fox()
        {
            return CesScript.Player(ActorType.Companion, typeof(Animator), typeof(ActorController), typeof(FoxAnimController), typeof(CompanionAI), typeof(Health));
        }

        // Adds an action of a new task of that type, set up by setup, for the subject.
        static CES2Action Act<T>(CesScript script, CESSubjectType subject, System.Action<T> setup) where T : CESActionTask
        {
            T task = script.Task<T>();
            if (setup != null)
                setup(task);
            CES2Action action = script.Action(task);
            action.m_subjectType = subject;
            return action;
        }

        [Fact]
        public void AScriptSwitchesThePlayersAbilitiesControlMotionStanceCostumeAndHealth()
        {
            CesScript.Level();
            GameObject girl = Girl();
            GameObject fox = Fox();
            GirlAnimController girlAnim = girl.GetComponent<GirlAnimController>();
            FoxAnimController foxAnim = fox.GetComponent<FoxAnimController>();
            LedgeTrigger ledge = new GameObject("Ledge").AddComponent<LedgeTrigger>();
            JumpTrigger jump = new GameObject("Jump").AddComponent<JumpTrigger>();
            Transform water = new GameObject("Water").transform;
            water.position = new Vector3(0f, 3f, 0f);
            Boot.Frames(1);

            CesScript script = new CesScript();
            // Short names for the two subjects used in each Act call below.
            CESSubjectType G = CESSubjectType.Girl, F = CESSubjectType.Companion;
            Act<CES2ActionTaskAllowBola>(script, G, t => t.m_allowBola = false);
            Act<CES2ActionTaskAllowBrace>(script, G, t => t.m_allowBrace = false);
            Act<CES2ActionTaskAllowInteract>(script, F, t => t.m_allowInteract = false);
            Act<CES2ActionTaskAllowFidgets>(script, G, t => t.m_allowFidgets = false);
            Act<CES2ActionTaskAllowKnockBack>(script, F, t => t.m_allowKnockBack = false);
            Act<CES2ActionTaskAllowHunting>(script, F, t => t.m_allowHunting = false);
            Act<CES2ActionTaskAllowCompanionSit>(script, F, t => t.m_enableSit = true);
            Act<CES2ActionTaskEnableLedging>(script, G, t => t.m_enable = false);
            Act<CES2ActionTaskEnablePullup>(script, G, t => { t.m_theLedge = ledge; t.m_enable = false; });
            Act<CES2ActionTaskJumpSpeed>(script, G, t => { t.m_jumpTrigger = jump; t.m_jumpSpeeed = 1.5f; });
            Act<CES2ActionTaskProhibitPlayerSwitch>(script, G, t => t.m_prohibitSwitch = true);
            // Player switch with the girl as subject; the fox is expected to become the active
            // player.
            Act<CES2ActionTaskPlayerSwitch>(script, G, null);
            Act<CES2ActionTaskPlayerInput>(script, G, t => t.m_enableInput = false);
            Act<CES2ActionTaskPlayerAutomaton>(script, F, t => t.m_enterAutomaton = true);
            // Override speed is 1 for 0.2 s; once the walk is done, the assert expects it back at
            // -1.
            CES2Action walking = Act<CES2ActionTaskWalkForward>(script, G, t => { t.m_walkSpeed = 1f; t.m_walkDuration = 0.2f; });
            Act<CES2ActionTaskBypassCharCtrl>(script, G, t => { t.m_bypass = true; t.m_useGravity = false; });
            Act<CES2ActionTaskCharacterPhysics>(script, F, t => t.m_charPhysicsDynamic = true);
            // A submerged start: the girl is expected to be swimming, with the Animator's Swim
            // bool set.
            Act<CES2ActionTaskSwim>(script, G, t => { t.m_waterLevel = water; t.m_startSubmerged = true; });
            // The fox's swim rotation is fixed over 0.2 s; its yaw is expected at 90 degrees
            // afterwards.
            CES2Action turning = Act<CES2ActionTaskFixSwimRotation>(script, F, t => t.m_swimFixDuration = 0.2f);
            Act<CES2ActionTaskTreadmillJumpMode>(script, G, t => t.m_enter = true);
            // Turning wind drift off is also expected to set the fox's slow wind motion flag.
            Act<CES2ActionTaskWindDrift>(script, F, t => t.m_allowWindDrift = false);
            Act<CES2ActionTaskInteraction>(script, G, t => t.m_interactionStart = true);
            Act<CES2ActionTaskFearDecoration>(script, F, null);
            Act<CES2ActionTaskChangeStance>(script, F, t => t.m_desiredStance = CharacterStance.Crouching);
            Act<CES2ActionTaskPlayerCostume>(script, G, t => t.m_costumeType = CostumeType.Alternate);
            CES2Action hurt = Act<CES2ActionTaskPlayerDeath>(script, F, t => t.m_deathDamageDefID = 1);
            CES2ActionTaskEnablePlayerDamage noDamage = script.Task<CES2ActionTaskEnablePlayerDamage>();
            noDamage.m_enablePlayerDamage = false;
            // Listed after hurt, so damage is switched off only once the hurt action has finished.
            // The health loss therefore lands before EnableDamage becomes false.
            script.Action(noDamage, hurt);
            // Endurance at half; this action is expected to complete within the three frames.
            CES2Action enduring = Act<CES2ActionTaskEndurance>(script, G, t => t.m_endurancePctValue = 0.5f);

            Boot.Frames(3);
            Assert.False(girlAnim.CanBola);
            Assert.False(girlAnim.AllowBrace);
            Assert.False(foxAnim.AllowInteraction);
            Assert.True(girlAnim.ProhibitFidget);
            Assert.False(foxAnim.AllowKnockBack);
            Assert.False(foxAnim.CanHunt);
            Assert.True(foxAnim.AllowSitting);
            Assert.False(girlAnim.LedgingIsAllowed);
            Assert.False(ledge.m_allowPullUp);
            Assert.Equal(1.5f, jump.m_relativeSpeed);
            GamestateManager gamestate = GamestateManager.Instance;
            Assert.True(gamestate.ProhibitPlayerSwitching);
            Assert.Same(fox, gamestate.GetActivePlayer());
            Assert.True(InputSystem.IsPlayerInputIgnored());
            Assert.True(fox.GetComponent<CompanionAI>().IsInAutomatonState());
            Assert.Equal(1f, girlAnim.OverrideSpeed);
            ActorController girlBody = girl.GetComponent<ActorController>();
            Assert.True(girlBody.Bypass);
            Assert.False(girlBody.UseGravity);
            Assert.True(fox.GetComponent<ActorController>().IsDynamic);
            Assert.True(girlAnim.IsSwimming);
            Assert.True(girl.GetComponent<Animator>().GetBool("Swim"));
            Assert.True(girlAnim.TreadmillJumpMode);
            Assert.False(foxAnim.AllowWindDrift);
            Assert.True(foxAnim.SlowWindMotionAnimation);
            Assert.True(girlAnim.ForceInteractionStart);
            Assert.True(foxAnim.FearDecoratorPending);
            Assert.Equal(CharacterStance.Crouching, foxAnim.CurrentStance);
            Assert.Equal(CostumeType.Alternate, girl.GetComponent<PlayerCostume>().Costume);
            PlayerHealthManager health = Game.AcquireComponent<PlayerHealthManager>();
            // The fox's death task with damage definition 1 is expected to take 25 off the maximum
            // health.
            Assert.Equal(health.m_maxHealth - 25f, health.CurrentHealth);
            Assert.False(health.EnableDamage);
            Assert.True(enduring.IsComplete);

            Assert.True(CesScript.RunUntil(() => walking.IsComplete && turning.IsComplete, 1f));
            Assert.Equal(-1f, girlAnim.OverrideSpeed);
            Assert.Equal(90f, fox.transform.eulerAngles.y, 1);
        }

        [Fact]
        public void TheFoxBoyEncouragesTheGirl()
        {
            Boot.Start();
            // A companion with only an Animator and the fox boy controller.
            GameObject boy = CesScript.Player(ActorType.Companion, typeof(Animator), typeof(FoxBoyAnimController));
            CesScript script = new CesScript();
            // Style 2 is expected in the Animator's encourage-style integer, with the encourage
            // bool set.
            Act<CES2ActionTaskFoxBoyEncourage>(script, CESSubjectType.Companion, t => t.m_style = 2);
            Boot.Frames(2);
            Animator animator = boy.GetComponent<Animator>();
            Assert.Equal(2, animator.GetInteger(FoxBoyAnimController.PARAM_ENCOURAGE_STYLE));
            Assert.True(animator.GetBool(FoxBoyAnimController.PARAM_ENCOURAGE));
        }
    }
}
