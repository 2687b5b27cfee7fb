using System.Collections;
using UnityEngine;

namespace MIVIRO
{
    public static class AudioControllerUtility
    {
        /// <summary>
        /// Coroutine that moves a category's ducking in a straight line from its current value to
        /// targetDuck over the given seconds of unscaled time, so it also runs while the game is
        /// paused. Zero seconds sets the target at once.
        /// </summary>
        public static IEnumerator FadeDuckingRoutine( string category, float targetDuck, float seconds )
        {
            float start = AudioController.GetCategoryDucking( category );
            float elapsed = 0.0f;
            while ( elapsed < seconds )
            {
                AudioController.SetCategoryDucking( category, Mathf.Lerp( start, targetDuck, elapsed / seconds ) );
                yield return null;
                elapsed += Time.unscaledDeltaTime;
            }
            AudioController.SetCategoryDucking( category, targetDuck );
        }
    }
}
