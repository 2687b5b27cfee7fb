using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace NeverAlone.Tests
{
    // What the world tests put into a level, as its scene would hold them: the players, trigger
    // volumes and a zone. A player is a body that can trigger volumes (the "CanTrigger" tag, a
    // collider, a kinematic Rigidbody that the test moves, Health), registered as its spawner does.
    static class WorldScene
    {
        public const int Chapter1 = 13, Chapter1Zone = 1756512083;

        // The game started and in chapter 1's scene, or the one given (its zone active), its main
        // camera the zone's camera (with the components given), playing, as the chapter's first
        // checkpoint leaves it.
        public static Zone Chapter(params System.Type[] cameraComponents)
        {
            return Chapter(Chapter1, cameraComponents);
        }

        public static Zone Chapter(int scene, params System.Type[] cameraComponents)
        {
            Boot.Start();
            Engine.LoadScene(scene);
            ZoneCamera(cameraComponents);
            GamestateManager.Instance.SetGamestate(GamestateManager.Gamestate.Playing);
            return ZoneManager.Instance.ActiveZoneObject;
        }

        // The scene's main camera, the zone's camera with the level's rig that the host gives it,
        // with the components given added.
        public static GameObject ZoneCamera(params System.Type[] components)
        {
            GameObject go = UnityEngine.Camera.main.gameObject;
            foreach (System.Type t in components)
                go.AddComponent(t);
            return go;
        }

        public static GameObject Player(ActorType type, Vector3 position, params System.Type[] components)
        {
            GameObject go = Actor(type.ToString(), position);
            foreach (System.Type t in components)
            {
                Component c = go.AddComponent(t);
                if (c is Animator)
                    ((Animator)c).runtimeAnimatorController = Controller();
            }
            PlayerManager.RegisterPlayer(type, go);
            return go;
        }

        // A character's animator controller: its base layer, standing idle.
        public static RuntimeAnimatorController Controller()
        {
            var controller = new RuntimeAnimatorController();
            controller.AddLayer("Base Layer", 1f);
            controller.AddState(0, "Idle", null);
            return controller;
        }

        public static GameObject Actor(string name, Vector3 position)
        {
            GameObject go = new GameObject(name);
            go.tag = "CanTrigger";
            go.transform.position = position;
            go.AddComponent<BoxCollider>();
            go.AddComponent<Rigidbody>().isKinematic = true;
            go.AddComponent<Health>();
            return go;
        }

        // A trigger volume as the editor makes it, a box of that size, open to the actor types
        // given.
        public static T Volume<T>(Vector3 center, Vector3 size, params ActorType[] actors) where T : TriggerBase
        {
            GameObject go = new GameObject(typeof(T).Name);
            go.transform.position = center;
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.size = size;
            box.isTrigger = true;
            T trigger = go.AddComponent<T>();
            // The editor sends Reset to a component added to a level: its defaults.
            MethodInfo reset = typeof(T).GetMethod("Reset", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, System.Type.EmptyTypes, null);
            if (reset != null)
                reset.Invoke(trigger, null);
            trigger.m_shape = TriggerBase.TriggerShape.Box;
            trigger.m_sharedTriggers = new List<TriggerBase>();
            trigger.m_exclusiveToActorType = Mask(actors);
            return trigger;
        }

        // The actor-type field is a bit mask of types.
        public static ActorType Mask(params ActorType[] actors)
        {
            int mask = 0;
            foreach (ActorType a in actors)
                mask |= 1 << (int)a;
            return (ActorType)mask;
        }

        // Nothing that the frames ran threw (the engine logs what a script throws).
        public static void NoExceptions()
        {
            foreach (string line in Engine.Log)
                Xunit.Assert.False(line.StartsWith("Exception: "), line);
        }

        public static T Get<T>(object target, string field)
        {
            for (System.Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (f != null)
                    return (T)f.GetValue(target);
            }
            throw new System.MissingFieldException(target.GetType().Name + "." + field);
        }
    }
}
