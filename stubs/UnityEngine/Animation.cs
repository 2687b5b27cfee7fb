// Stand-in for Unity's legacy Animation, AnimationState, AnimationClip and AnimationEvent: an
// Animation holds one state per clip added to it; playing states advance their time each frame (FrameStep), a clip
// that plays once stops at its end, a looping one keeps counting, and a cross-fade moves the
// states' weights over the fade time. Curves are not held, so nothing is posed.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        // The clip's length in seconds; Unity takes it from the curves, here the host sets it.
        public float length { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
        internal readonly List<AnimationEvent> m_events = new List<AnimationEvent>();

        // An event that the clip sends to its object when its state's time passes the event's.
        public void AddEvent(AnimationEvent evt) { m_events.Add(evt); }
    }

    // A message by name, with its string parameter, at a time (seconds) of a clip.
    public sealed class AnimationEvent
    {
        public float time { get; set; }
        public string functionName { get; set; }
        public string stringParameter { get; set; }
    }

    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public sealed class AnimationState
    {
        internal AnimationClip m_clip;
        internal string m_name;
        internal float m_time;
        internal float m_speed = 1f;
        internal bool m_enabled;
        internal float m_weight;
        // Weight change per second while fading; the state stops when faded out.
        internal float m_fadeRate;

        public string name { get { return m_name; } }
        public bool enabled { get { return m_enabled; } set { m_enabled = value; if (!value) m_time = 0f; } }
        public float speed { get { return m_speed; } set { m_speed = value; } }
        public float time { get { return m_time; } set { m_time = value; } }
        public float length { get { return m_clip != null ? m_clip.length : 0f; } }
        public float normalizedTime
        {
            get { return length > 0f ? m_time / length : 0f; }
            set { m_time = value * length; }
        }

        internal void Advance(float dt)
        {
            if (!m_enabled)
                return;
            m_time += dt * m_speed;
            if (m_fadeRate != 0f)
            {
                m_weight = Mathf.Clamp01(m_weight + m_fadeRate * dt);
                if (m_weight <= 0f)
                {
                    enabled = false;
                    m_fadeRate = 0f;
                    return;
                }
                if (m_weight >= 1f)
                    m_fadeRate = 0f;
            }
            WrapMode mode = m_clip != null ? m_clip.wrapMode : WrapMode.Default;
            if ((mode == WrapMode.Default || mode == WrapMode.Once) && length > 0f && (m_speed >= 0f ? m_time >= length : m_time <= 0f))
                enabled = false;
        }
    }

    public class Animation : Behaviour, IEnumerable
    {
        // The clips and their state names are what a copy takes; the states are made from them.
        internal List<string> m_clipNames = new List<string>();
        internal List<AnimationClip> m_clips = new List<AnimationClip>();
        readonly List<AnimationState> m_states = new List<AnimationState>();

        List<AnimationState> States()
        {
            for (int i = m_states.Count; i < m_clips.Count; ++i)
                m_states.Add(new AnimationState { m_name = m_clipNames[i], m_clip = m_clips[i] });
            return m_states;
        }

        public bool isPlaying
        {
            get
            {
                foreach (AnimationState s in States())
                    if (s.m_enabled)
                        return true;
                return false;
            }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            int i = m_clipNames.IndexOf(newName);
            if (i < 0)
            {
                m_clipNames.Add(newName);
                m_clips.Add(clip);
                return;
            }
            m_clips[i] = clip;
            States()[i].m_clip = clip;
        }

        // Plays the state at full weight and stops the others; a state already playing goes on
        // from where it is.
        public bool Play(string animation)
        {
            AnimationState target = Find(animation);
            if (target == null)
                return false;
            foreach (AnimationState s in States())
                if (s != target)
                    s.enabled = false;
            target.m_enabled = true;
            target.m_weight = 1f;
            target.m_fadeRate = 0f;
            return true;
        }

        // Fades the state in and the others out over fadeLength seconds.
        public void CrossFade(string animation, float fadeLength)
        {
            AnimationState target = Find(animation);
            if (target == null)
                return;
            if (fadeLength <= 0f)
            {
                Play(animation);
                return;
            }
            foreach (AnimationState s in States())
                if (s != target && s.m_enabled)
                    s.m_fadeRate = -1f / fadeLength;
            if (!target.m_enabled)
                target.m_weight = 0f;
            target.m_enabled = true;
            target.m_fadeRate = 1f / fadeLength;
        }

        // Poses the object at the states' current times; without curves there is nothing to pose.
        public void Sample() { }

        public IEnumerator GetEnumerator() { return States().ToArray().GetEnumerator(); }

        AnimationState Find(string stateName)
        {
            foreach (AnimationState s in States())
                if (s.m_name == stateName)
                    return s;
            Debug.LogWarning("The animation state " + stateName + " could not be played because it couldn't be found!");
            return null;
        }

        internal void Advance(float dt)
        {
            foreach (AnimationState s in States().ToArray())
                s.Advance(dt);
        }
    }
}
