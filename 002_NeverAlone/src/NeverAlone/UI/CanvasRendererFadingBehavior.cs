/*
 * Fades only the alpha of the CanvasRenderer's color on this object toward a target over
 * m_fadeTime seconds, with the same FadeTo, Stop and coroutine flow as the CanvasGroup fader. Each
 * frame reads the current color and writes back a new alpha, so RGB changes made elsewhere during
 * the fade are kept. If FadeTo is called while the timer is running, every coroutine on this
 * component is stopped first. The interrupted fade's callback is then never invoked.
 */
namespace NeverAlone.UI
{
    using System;
    using System.Collections;

    using UnityEngine;

    [RequireComponent(typeof(CanvasRenderer))]
    public class CanvasRendererFadingBehavior : MonoBehaviour
    {
        public float Alpha { get { return this.m_renderer.GetColor().a; } }

#pragma warning disable 0649
        [SerializeField] private float m_fadeTime = 1f;
#pragma warning restore 0649

        private CanvasRenderer m_renderer;

        private Event onComplete;

        private TimerReal fadeTimer;

        public void FadeTo(float alphaValue, Action onFadingComplete = null)
        {
            if (this.fadeTimer.IsTiming())
            {
                this.Stop();
            }

            this.StartCoroutine(this.FadeGroupRoutine(alphaValue, onFadingComplete));
        }

        public void Stop()
        {
            this.StopAllCoroutines();
            this.fadeTimer.StopTiming();
        }

        private void Awake()
        {
            this.m_renderer = this.GetComponent<CanvasRenderer>();
            this.fadeTimer = new TimerReal();
        }

        private IEnumerator FadeGroupRoutine(float targetAlpha, Action onFadingComplete)
        {
            this.fadeTimer.StartTiming();
            var startAlpha = this.m_renderer.GetColor().a;
            var deltaAlpha = targetAlpha - startAlpha;
            while (!this.fadeTimer.IsRunElapsed(this.m_fadeTime))
            {
                var t = this.fadeTimer.GetElapsedPercentage(this.m_fadeTime);
                var curColor = this.m_renderer.GetColor();
                curColor.a = startAlpha + (t * deltaAlpha);

                this.m_renderer.SetColor(curColor);
                yield return null;
            }

            var finalColor = this.m_renderer.GetColor();
            // startAlpha + deltaAlpha equals targetAlpha, so the final color gets the exact end
            // value no matter what t the last frame used.
            finalColor.a = startAlpha + deltaAlpha;
            this.m_renderer.SetColor(finalColor);
            this.fadeTimer.StopTiming();

            if (null != onFadingComplete)
            {
                onFadingComplete();
            }
        }
    }
}
