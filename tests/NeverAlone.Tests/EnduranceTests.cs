/*
 * Checks the endurance meter from start to death: icy water drains it, the frost on the camera
 * follows what is lost, rest out of the water brings it back, and at zero a death is raised. The
 * manager is built with a linear frost curve, a one-second recovery delay and ten points a second
 * of recovery. The water volume then drains the girl's endurance. A counter on the Death event
 * shows when she dies.
 */
using UnityEngine;
using Xunit;

namespace NeverAlone.Tests
{
    public class EnduranceTests
    {
        [Fact]
        public void IcyWaterDrainsTheGirlsEnduranceFrostsTheCameraAndAtZeroSheDies()
        {
            WorldScene.Chapter(typeof(FrostEffect));
            // The frost is read from the master camera's component, not from the manager. So the
            // asserts check what the player would see.
            FrostEffect frost = CameraManager.Instance.MasterCameraObject.GetComponent<FrostEffect>();
            EnduranceManager endurance = null;
            Engine.Build(() =>
            {
                endurance = new GameObject("Endurance").AddComponent<EnduranceManager>();
                endurance.m_deathEffect = CameraDeathEffect.Frost;
                endurance.m_frostCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
                endurance.m_recoveryDelay = 1f;
                endurance.m_recoveryPerSecond = 10f;
            });
            // She starts at x = -10, well outside the 4-unit volume centred on the origin, which
            // reaches only to ±2.
            GameObject girl = WorldScene.Player(ActorType.Girl, new Vector3(-10f, 0f, 0f));
            EnduranceTrigger water = WorldScene.Volume<EnduranceTrigger>(Vector3.zero, new Vector3(4f, 4f, 4f), ActorType.Girl);
            water.m_damageOnEnter = 10f;
            water.m_drainPerSecond = 50f;
            int deaths = 0;
            // Counts deaths, so the drain loop below can stop on the first one and the test can
            // prove there is only one.
            GameEventManager.Instance.Subscribe((e, s, a) => ++deaths, GameEvent.Death);
            Boot.Frames(2);
            Assert.Equal(100f, endurance.CurrentEndurance);

            // 10 on entering, then a point each step in the water.
            girl.transform.position = Vector3.zero;
            Boot.Frames(21);
            Assert.Equal(70f, endurance.CurrentEndurance, 3);
            // With the linear curve the frost is the fraction lost: 30 of 100 gives 0.3.
            Assert.Equal(0.3f, frost.FrostAmount, 2);

            // Out of the water it recovers after a second.
            girl.transform.position = new Vector3(-10f, 0f, 0f);
            Engine.Run(1f, Boot.Dt);
            // Read after the recovery delay has passed, so the next second measures only the
            // recovery rate: 10 points.
            float rested = endurance.CurrentEndurance;
            Engine.Run(1f, Boot.Dt);
            Assert.Equal(rested + 10f, endurance.CurrentEndurance, 1);

            // At zero she dies on the next frame; the meter is full again on the one after.
            girl.transform.position = Vector3.zero;
            // Capped at 300 steps so the test fails, rather than hangs, if she never dies.
            for (int i = 0; i < 300 && deaths == 0; ++i)
                Engine.Step(Boot.Dt);
            Assert.Equal(1, deaths);
            Assert.Equal(GamestateManager.Gamestate.Dying, GamestateManager.Instance.GetGamestate());
            girl.transform.position = new Vector3(-10f, 0f, 0f);
            Boot.Frames(1);
            Assert.Equal(100f, endurance.CurrentEndurance);
            WorldScene.NoExceptions();
        }
    }
}
