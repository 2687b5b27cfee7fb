// Stand-in for Unity's Animator, AnimatorStateInfo and RuntimeAnimatorController: an Animator runs
// the controller's layers, each in one state whose normalized time advances each frame (FrameStep)
// by the state's length and the Animator's speed; Play switches a layer's state, CrossFade moves to
// it through a transition of that share of the current state's length. It keeps the parameters
// and layer weights that the scripts set. The events of a state's clip (or of the state it moves
// to) are sent to the Animator's object as its time passes them. The controller's own transitions
// are not run, and no pose is computed.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    // The controller asset that Unity's editor builds: here the host gives its layers, their states
    // (each a clip; the first one added is the layer's default) and the parameters that the clips'
    // curves drive.
    public class RuntimeAnimatorController : Object
    {
        internal readonly List<string> m_layerNames = new List<string>();
        internal readonly List<float> m_layerWeights = new List<float>();
        internal readonly List<List<KeyValuePair<string, AnimationClip>>> m_states = new List<List<KeyValuePair<string, AnimationClip>>>();
        internal readonly HashSet<int> m_curveParameters = new HashSet<int>();

        public void AddLayer(string layerName, float defaultWeight)
        {
            m_layerNames.Add(layerName);
            m_layerWeights.Add(defaultWeight);
            m_states.Add(new List<KeyValuePair<string, AnimationClip>>());
        }
        public void AddState(int layerIndex, string stateName, AnimationClip clip)
        {
            m_states[layerIndex].Add(new KeyValuePair<string, AnimationClip>(stateName, clip));
        }
        public void AddCurveParameter(string parameterName) { m_curveParameters.Add(Animator.StringToHash(parameterName)); }
    }

    public struct AnimatorStateInfo
    {
        internal int m_nameHash;
        internal float m_normalizedTime;
        internal float m_length;
        internal AnimationClip m_clip;

        // The hash of the state's full name, "Layer.State" (Unity 4).
        public int nameHash { get { return m_nameHash; } }
        public float normalizedTime { get { return m_normalizedTime; } }
        public float length { get { return m_length; } }
    }

    public class Animator : Behaviour
    {
        internal RuntimeAnimatorController m_controller;
        internal float m_speed = 1f;
        internal bool m_applyRootMotion;
        readonly Dictionary<int, object> m_parameters = new Dictionary<int, object>();
        readonly List<Layer> m_layers = new List<Layer>();

        sealed class Layer
        {
            public float weight;
            public AnimatorStateInfo current, next;
            // Seconds of the running transition: its length and how far it has gone (none when 0).
            public float transition, elapsed;
        }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_controller; }
            set
            {
                m_controller = value;
                m_layers.Clear();
            }
        }
        public float speed { get { return m_speed; } set { m_speed = value; } }
        public bool applyRootMotion { get { return m_applyRootMotion; } set { m_applyRootMotion = value; } }

        // Unity hashes names with CRC-32.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; ++k)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return (int)~crc;
        }

        // The layers in their default states, made when the controller is first used.
        List<Layer> Layers()
        {
            if (m_layers.Count == 0 && m_controller != null)
                for (int i = 0; i < m_controller.m_layerNames.Count; ++i)
                {
                    var states = m_controller.m_states[i];
                    m_layers.Add(new Layer { weight = m_controller.m_layerWeights[i], current = states.Count > 0 ? Info(i, states[0]) : new AnimatorStateInfo() });
                }
            return m_layers;
        }

        AnimatorStateInfo Info(int layer, KeyValuePair<string, AnimationClip> state)
        {
            return new AnimatorStateInfo
            {
                m_nameHash = StringToHash(m_controller.m_layerNames[layer] + "." + state.Key),
                m_length = state.Value != null ? state.Value.length : 0f,
                m_clip = state.Value
            };
        }

        Layer GetLayer(int layerIndex)
        {
            List<Layer> layers = Layers();
            if (layerIndex < 0 || layerIndex >= layers.Count)
                throw new System.IndexOutOfRangeException("Invalid Layer Index '" + layerIndex + "'");
            return layers[layerIndex];
        }

        public int layerCount { get { return Layers().Count; } }
        public string GetLayerName(int layerIndex) { GetLayer(layerIndex); return m_controller.m_layerNames[layerIndex]; }
        public float GetLayerWeight(int layerIndex) { return GetLayer(layerIndex).weight; }
        public void SetLayerWeight(int layerIndex, float weight) { GetLayer(layerIndex).weight = weight; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return GetLayer(layerIndex).current; }
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return GetLayer(layerIndex).next; }
        public bool IsInTransition(int layerIndex) { return GetLayer(layerIndex).transition > 0f; }

        // Jumps to the state ("State" or "Layer.State") at once; layer -1 finds it in any layer.
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            int found;
            AnimatorStateInfo info;
            if (!FindState(stateName, layer, out found, out info))
                return;
            Layer l = m_layers[found];
            info.m_normalizedTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
            l.current = info;
            l.next = new AnimatorStateInfo();
            l.transition = l.elapsed = 0f;
        }

        // Moves to the state through a transition lasting that share of the current state's length.
        public void CrossFade(string stateName, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            int found;
            AnimatorStateInfo info;
            if (!FindState(stateName, layer, out found, out info))
                return;
            Layer l = m_layers[found];
            float seconds = transitionDuration * l.current.m_length;
            if (seconds <= 0f)
            {
                Play(stateName, found, normalizedTime);
                return;
            }
            info.m_normalizedTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
            l.next = info;
            l.transition = seconds;
            l.elapsed = 0f;
        }

        bool FindState(string stateName, int layer, out int found, out AnimatorStateInfo info)
        {
            List<Layer> layers = Layers();
            for (int i = 0; i < layers.Count; ++i)
            {
                if (layer >= 0 && i != layer)
                    continue;
                foreach (var s in m_controller.m_states[i])
                    if (s.Key == stateName || m_controller.m_layerNames[i] + "." + s.Key == stateName)
                    {
                        found = i;
                        info = Info(i, s);
                        return true;
                    }
            }
            Debug.LogWarning("Animator.GotoState: State could not be found");
            found = -1;
            info = new AnimatorStateInfo();
            return false;
        }

        // Unity 4: sets the normalized time of the current state of every layer.
        public void ForceStateNormalizedTime(float normalizedTime)
        {
            foreach (Layer l in Layers())
                l.current.m_normalizedTime = normalizedTime;
        }

        public void SetFloat(string name, float value) { m_parameters[StringToHash(name)] = value; }
        public float GetFloat(string name) { return Get(name, 0f); }
        public void SetBool(string name, bool value) { m_parameters[StringToHash(name)] = value; }
        public bool GetBool(string name) { return Get(name, false); }
        public void SetInteger(string name, int value) { m_parameters[StringToHash(name)] = value; }
        public int GetInteger(string name) { return Get(name, 0); }
        // A trigger stays set until a transition of the controller takes it.
        public void SetTrigger(string name) { m_parameters[StringToHash(name)] = true; }
        public bool IsParameterControlledByCurve(int id) { return m_controller != null && m_controller.m_curveParameters.Contains(id); }

        T Get<T>(string name, T fallback)
        {
            object v;
            return m_parameters.TryGetValue(StringToHash(name), out v) && v is T ? (T)v : fallback;
        }

        internal void Advance(float dt)
        {
            dt *= m_speed;
            foreach (Layer l in Layers())
            {
                Tick(ref l.current, dt);
                if (l.transition <= 0f)
                    continue;
                Tick(ref l.next, dt);
                l.elapsed += dt;
                if (l.elapsed >= l.transition)
                {
                    l.current = l.next;
                    l.next = new AnimatorStateInfo();
                    l.transition = l.elapsed = 0f;
                }
            }
        }

        void Tick(ref AnimatorStateInfo s, float dt)
        {
            if (s.m_length <= 0f)
                return;
            float from = s.m_normalizedTime;
            s.m_normalizedTime += dt / s.m_length;
            if (s.m_clip == null)
                return;
            // A looping clip passes its events again in each loop.
            bool loop = s.m_clip.wrapMode == WrapMode.Loop;
            foreach (AnimationEvent e in s.m_clip.m_events.ToArray())
                for (float k = loop ? Mathf.Floor(from) : 0f; k + e.time / s.m_length <= s.m_normalizedTime && (loop || k == 0f); k += 1f)
                    if (k + e.time / s.m_length > from)
                        gameObject.SendMessage(e.functionName, e.stringParameter, SendMessageOptions.DontRequireReceiver);
        }
    }
}
