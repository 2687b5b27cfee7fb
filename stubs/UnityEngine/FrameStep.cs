// Stand-in for the engine's own per-frame work between Update and LateUpdate in Unity: Animators
// and legacy Animations advance their states and particle systems run, by game time.
namespace UnityEngine
{
    static class FrameStep
    {
        internal static void Run()
        {
            float dt = Time.deltaTime;
            foreach (Object o in Engine.FindAll(typeof(Animator)))
                if (((Animator)o).enabled)
                    ((Animator)o).Advance(dt);
            foreach (Object o in Engine.FindAll(typeof(Animation)))
                if (((Animation)o).enabled)
                    ((Animation)o).Advance(dt);
            foreach (Object o in Engine.FindAll(typeof(ParticleSystem)))
                ((ParticleSystem)o).Advance(dt);
        }
    }
}
