/*
 * Fades the CanvasGroup on this object in a straight line from its current alpha to a target over
 * m_fadeTime seconds, using a coroutine and a TimerReal. FadeTo stops any fade that is still
 * timing and then starts a new coroutine. That coroutine sets the alpha each frame, snaps to the
 * exact target at the end and calls the optional callback. Awake must run before FadeTo, because
 * it fetches the CanvasGroup and creates the timer.
 */
namespace NeverAlone.UI
{
    using System;
    using System.Collections;

    using UnityEngine;

    [RequireComponent(typeof(CanvasGroup))]
    public class CanvasGroupFadingBehavior : MonoBehaviour
    {
        public float Alpha { get { return this.canvasGroup.alpha; } }

#pragma warning disable 0649
        [SerializeField] private float m_fadeTime = 1f;
#pragma warning restore 0649

        private CanvasGroup canvasGroup;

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
            this.canvasGroup = this.GetComponent<CanvasGroup>();
            this.fadeTimer = new TimerReal();
        }

        private IEnumerator FadeGroupRoutine(float targetAlpha, Action onFadingComplete)
        {
            this.fadeTimer.StartTiming();
            var startAlpha = this.canvasGroup.alpha;
            var deltaAlpha = targetAlpha - startAlpha;
            while (!this.fadeTimer.IsRunElapsed(this.m_fadeTime))
            {
                var t = this.fadeTimer.GetElapsedPercentage(this.m_fadeTime);
                // If the timer reports 0.5 for a fade from 0.2 to 1, the alpha becomes 0.2 + 0.5 ×
                // 0.8 = 0.6.
                this.canvasGroup.alpha = startAlpha + (t * deltaAlpha);
                yield return null;
            }

            // Setting the target after the loop means the fade ends on the exact value rather than
            // the last frame's partial one.
            this.canvasGroup.alpha = targetAlpha;
            this.fadeTimer.StopTiming();

            if (null != onFadingComplete)
            {
                onFadingComplete();
            }
        }
    }
}
