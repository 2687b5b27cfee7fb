// Stand-in for ClockStone Audio Toolkit's AudioObject: one playing sound, made by
// AudioController.Play. Its time runs on while it plays and is not paused (in real time, as audio
// does); when its clip has ended (and the item does not loop) or it is stopped, after any fade, its
// object is destroyed.
using UnityEngine;

public class AudioObject : MonoBehaviour
{
    AudioItem m_item;
    AudioSubItem m_subItem;
    double m_time;
    bool m_paused;
    bool m_stopped;
    // A fade that ends in a pause or a stop: when it began and how long it lasts (<0: none).
    float m_fadeStart;
    float m_fadeLength = -1f;
    bool m_fadeToStop;

    public float volume;

    public string audioID { get { return m_item.Name; } }
    public AudioSubItem subItem { get { return m_subItem; } }
    public AudioCategory category { get { return m_item.category; } }
    public double audioObjectTime { get { return m_time; } }
    internal bool IsStopped { get { return m_stopped; } }

    internal void Begin(AudioItem item, AudioSubItem sub)
    {
        m_item = item;
        m_subItem = sub;
        if (sub != null)
            sub.item = item;
        volume = item.Volume * (sub != null ? sub.Volume : 1f);
    }

    public bool IsPlaying() { return !m_stopped && !m_paused; }

    // Paused, or (with returnTrueIfStillFadingOut) fading out towards a pause.
    public bool IsPaused(bool returnTrueIfStillFadingOut)
    {
        return !m_stopped && (m_paused || (returnTrueIfStillFadingOut && m_fadeLength >= 0f && !m_fadeToStop));
    }

    public void Stop() { Stop(0f); }

    public void Stop(float fadeOut)
    {
        if (m_stopped)
            return;
        if (fadeOut > 0f && !m_paused)
            BeginFade(fadeOut, true);
        else
            End();
    }

    internal void Pause(float fadeOut)
    {
        if (m_stopped || m_paused)
            return;
        if (fadeOut > 0f)
            BeginFade(fadeOut, false);
        else
            m_paused = true;
    }

    internal void Unpause()
    {
        m_paused = false;
        if (!m_fadeToStop)
            m_fadeLength = -1f;
    }

    public void DestroyAudioObject() { End(); }

    void BeginFade(float length, bool toStop)
    {
        m_fadeStart = Time.unscaledTime;
        m_fadeLength = length;
        m_fadeToStop = toStop;
    }

    void End()
    {
        m_stopped = true;
        Destroy(gameObject);
    }

    void Update()
    {
        if (m_stopped || m_paused)
            return;
        m_time += Time.unscaledDeltaTime;
        if (m_fadeLength >= 0f && Time.unscaledTime - m_fadeStart >= m_fadeLength)
        {
            m_fadeLength = -1f;
            if (m_fadeToStop)
                End();
            else
                m_paused = true;
            return;
        }
        float length = m_subItem != null && m_subItem.Clip != null ? m_subItem.Clip.length : 0f;
        if (length > 0f && m_time >= length)
        {
            if (m_item.Loop)
                m_time %= length;
            else
                End();
        }
    }
}
