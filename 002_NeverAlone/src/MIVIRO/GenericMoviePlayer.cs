using UnityEngine;

namespace MIVIRO
{
    /// <summary>
    /// A movie player whose position advances once per rendered frame while it plays.
    /// </summary>
    public class GenericMoviePlayer
    {
        protected bool m_playing = false;
        protected float m_positionSeconds = 0.0f;

        public virtual bool IsPlaying()
        {
            return m_playing;
        }

        public virtual float PositionSeconds()
        {
            return m_positionSeconds;
        }

        /// <summary>
        /// Called before the camera renders; moves the play position on by this frame's time.
        /// </summary>
        public virtual void OnPreRender()
        {
            if ( m_playing )
            {
                m_positionSeconds += Time.unscaledDeltaTime;
            }
        }
    }
}
