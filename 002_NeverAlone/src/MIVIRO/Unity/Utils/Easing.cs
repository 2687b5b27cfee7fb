using UnityEngine;

/// <summary>
/// Easing equations.
/// </summary>


namespace MIVIRO.Unity.Utils
{
	public static class Easing
	{
		
		/** LINEAR **/
		
		/**
		 * Easing equation function for a simple linear tweening, with no easing.
		 * 
		 * @param curTime	 Current time (in frames or seconds).
		 * @param duration			 Expected easing duration (in frames or seconds).
		 * @return					 The correct value.
		 */

		public static float Linear(float curTime, float duration)
		{
			// Only Linear guards a zero duration. The other curves divide by duration and give NaN
			// or Infinity when it is zero.
			if (duration == 0f)
			{
				return 1.0f;
			}
			
			// No clamping is done. A curTime outside 0..duration gives a result outside 0..1, so
			// callers should clamp if they need the range.
			return curTime / duration;
		}
		
		
		/** QUADRATIC **/
		
		/**
		 * Easing equation function for a quadratic (t^2) easing in: accelerating from zero velocity.
		 * 
		 * @param curTime	 Current time (in frames or seconds).
		 * @param duration			 Expected easing duration (in frames or seconds).
		 * @return					 The correct value.
		 */
		
		public static float QuadIn(float curTime, float duration)
		{
			// The compound assignment normalises curTime first, so this is t*t with t =
			// curTime/duration.
			return (curTime /= duration) * curTime;
		}
		
		/**
		 * Easing equation function for a quadratic (t^2) easing out: decelerating to zero velocity.
		 * 
		 * @param curTime	 Current time (in frames or seconds).
		 * @param duration			 Expected easing duration (in frames or seconds).
		 * @return					 The correct value.
		 */
		
		public static float QuadOut(float curTime, float duration)
		{
			// With t normalised, -t(t-2) = 2t - t². For t=0.5 this gives 0.75.
			return -1.0f * (curTime /= duration) * (curTime - 2);
		}

		/**
		 * Easing equation function for a quadratic (t^2) easing in/out: acceleration until halfway, then deceleration.
		 * 
		 * @param curTime	 Current time (in frames or seconds).
		 * @param duration			 Expected easing duration (in frames or seconds).
		 * @return					 The correct value.
		 */
		
		public static float QuadInOut(float curTime, float duration)
		{
			// Time is scaled to 0..2 over the duration. Values below 1 fall in the accelerating
			// half.
			if ((curTime /= duration / 2.0f) < 1.0f)
			{
				return 0.5f * curTime * curTime;
			}
			
			// The pre-decrement maps the second half to -1..0 before the formula is applied. At
			// t=2 the result is 1.
			return -0.5f * ((--curTime) * (curTime - 2.0f) - 1.0f);
		}
		
		
		/** CUBIC **/
		
		/**
		 * Easing equation function for a cubic (t^3) easing in: accelerating from zero velocity.
		 * 
		 * @param curTime	 Current time (in frames or seconds).
		 * @param duration			 Expected easing duration (in frames or seconds).
		 * @return					 The correct value.
		 */
		
		public static float CubicIn(float curTime, float duration)
		{
			return (curTime /= duration) * curTime * curTime;
		}
		
		/**
		 * Easing equation function for a cubic (t^3) easing out: decelerating from zero velocity.
		 * 
		 * @param curTime	 Current time (in frames or seconds).
		 * @param duration			 Expected easing duration (in frames or seconds).
		 * @return					 The correct value.
		 */
		
		public static float CubicOut(float curTime, float duration)
		{
			// Shifts to t-1 so the cubic runs from -1 up to 0. At t=0 the result is 0, and at t=1
			// it is 1.
			return (curTime = curTime / duration - 1.0f) * curTime * curTime + 1.0f;
		}
		
		/**
		 * Easing equation function for a cubic (t^3) easing in/out: acceleration until halfway, then deceleration.
		 * 
		 * @param curTime	 Current time (in frames or seconds).
		 * @param duration			 Expected easing duration (in frames or seconds).
		 * @return					 The correct value.
		 */
		
		public static float CubicInOut(float curTime, float duration)
		{
			if ((curTime = curTime / (duration / 2.0f)) < 1.0f) 
			{
				return 0.5f * curTime * curTime * curTime;
			}

			// Shifts the second half to -1..0, so 0.5*(t³+2) ends at 1.
			curTime -= 2.0f;
			
			return 0.5f * (curTime * curTime * curTime + 2.0f);
		}
		
		/** SINE **/
		
		/**
		 * Easing equation function for a sinusoidal (sin(t)) easing in: accelerating from zero velocity.
		 * 
		 * @param curTime	 Current time (in frames or seconds).
		 * @param duration			 Expected easing duration (in frames or seconds).
		 * @return					 The correct value.
		 */
		
		public static float SineIn(float curTime, float duration)
		{
			return -Mathf.Cos(curTime / duration * (Mathf.PI / 2.0f)) + 1.0f;
		}
		
		/**
		 * Easing equation function for a sinusoidal (sin(t)) easing out: decelerating to zero velocity.
		 * 
		 * @param curTime	 Current time (in frames or seconds).
		 * @param duration			 Expected easing duration (in frames or seconds).
		 * @return					 The correct value.
		 */
		
		public static float SineOut(float curTime, float duration)
		{
			return Mathf.Sin(curTime / duration * (Mathf.PI / 2.0f));
		}
		
		/**
		 * Easing equation function for a sinusoidal (sin(t)) easing in/out: accelerating until halfway, then decelerating.
		 * 
		 * @param curTime	 Current time (in frames or seconds).
		 * @param duration			 Expected easing duration (in frames or seconds).
		 * @return					 The correct value.
		 */
		
		public static float SineInOut(float curTime, float duration)
		{
			return -0.5f * (Mathf.Cos(Mathf.PI * curTime / duration) - 1.0f);
		}
		
		
		/** EXPONENTIAL **/
		
		/**
		 * Easing equation function for an exponential (2^t) easing in: accelerating from zero velocity.
		 * 
		 * @param curTime	 Current time (in frames or seconds).
		 * @param duration			 Expected easing duration (in frames or seconds).
		 * @return					 The correct value.
		 */
		
		public static float ExponentialIn(float curTime, float duration)
		{
			// 2^(10(t-1)) is about 0.001 at t=0, so that point is pinned to exactly 0.
			if (curTime == 0.0f)
			{
				return 0f;
			}
			
			return Mathf.Pow(2.0f, 10.0f * (curTime / duration - 1.0f));
		}
		
		/**
		 * Easing equation function for an exponential (2^t) easing out: decelerating from zero velocity.
		 * 
		 * @param curTime	 Current time (in frames or seconds).
		 * @param duration			 Expected easing duration (in frames or seconds).
		 * @return					 The correct value.
		 */
		
		public static float ExponentialOut(float curTime, float duration)
		{
			// Pins the end to exactly 1, since 1 - 2^-10 would stop just short of it.
			if (curTime == duration)
			{
				return 1f;
			}
			
			return (-Mathf.Pow(2.0f, -10.0f * curTime / duration) + 1f);
		}
		
		/**
		 * Easing equation function for an exponential (2^t) easing in/out: acceleration until halfway, then deceleration.
		 * 
		 * @param curTime	 Current time (in frames or seconds).
		 * @param duration			 Expected easing duration (in frames or seconds).
		 * @return					 The correct value.
		 */
		
		public static float ExponentialInOut(float curTime, float duration)
		{
			if (curTime == 0.0f)
			{
				return 0.0f;
			}
			
			if (curTime == duration)
			{
				return 1.0f;
			}
			
			if ((curTime /= duration / 2.0f) < 1.0f)
			{
				return 0.5f * Mathf.Pow(2.0f, 10.0f * (curTime - 1.0f));
			}
			
			return 0.5f * (-Mathf.Pow(2.0f, -10.0f * --curTime) + 2.0f);
		}
		
		
		/** ELASTIC **/
		
		/**
		 * Easing equation function for an elastic (exponentially decaying sine wave) easing in: accelerating from zero velocity.
		 * 
		 * @param curTime	 Current time (in frames or seconds).
		 * @param duration			 Expected easing duration (in frames or seconds).
		 * @return					 The correct value.
		 */

		public static float ElasticIn(float curTime, float duration)
		{
			if ((curTime = curTime/duration) == 1.0f)
			{
				return 1.0f;
			}

			// The period and phase scale with duration because the sine argument uses
			// curTime*duration rather than normalised time.
			float p = duration * 0.3f;
			float s = p / 4.0f;

			// Shifts t to -1..0 so the exponential envelope grows from about 0.001 up to 1.
			curTime -= 1.0f; 

			return -(Mathf.Pow(2.0f, 10.0f * curTime) * Mathf.Sin((curTime * duration - s) * (Mathf.PI * 2.0f) / p));
		}

		/**
		 * Easing equation function for an elastic (exponentially decaying sine wave) easing out: decelerating from zero velocity.
		 * 
		 * @param curTime	 Current time (in frames or seconds).
		 * @param duration			 Expected easing duration (in frames or seconds).
		 * @return					 The correct value.
		 */

		public static float ElasticOut(float curTime, float duration)
		{			
			if ((curTime /= duration) == 1.0f)
			{
				return 1.0f;
			}

			float p = duration * 0.3f;
			float s = p / 4.0f;

			return Mathf.Pow(2.0f, -10.0f * curTime) * Mathf.Sin((curTime * duration - s) * (Mathf.PI * 2.0f) / p) + 1.0f;
		}
		
		/**
		 * Easing equation function for an elastic (exponentially decaying sine wave) easing in/out: acceleration until halfway, then deceleration.
		 * 
		 * @param curTime	 Current time (in frames or seconds).
		 * @param duration			 Expected easing duration (in frames or seconds).
		 * @return					 The correct value.
		 */

		public static float ElasticInOut(float curTime, float duration)
		{			
			// At normalised time 2, which is the end, the function returns 1 directly.
			if ((curTime /= duration / 2.0f) == 2.0f)
			{
				return 1.0f;
			}

			// In/out widens the period by 1.5 compared with the single-sided elastic curves.
			float p = duration * (0.3f * 1.5f);
			float s = p / 4.0f;

			if (curTime < 1.0f)
			{
				--curTime;
				return -0.5f * Mathf.Pow(2.0f, 10.0f * curTime) * Mathf.Sin((curTime * duration - s) * (Mathf.PI * 2.0f) / p);
			}
			
			--curTime;
			
			return Mathf.Pow(2.0f, -10.0f * curTime) * Mathf.Sin((curTime * duration - s) * (Mathf.PI * 2.0f) / p) * 0.5f + 1.0f;
		}
		
		
		/** BACK **/
		
		/**
		 * Easing equation function for a back (overshooting cubic easing: (s+1)*t^3 - s*t^2) easing in: accelerating from zero velocity.
		 * 
		 * @param curTime	 Current time (in frames or seconds).
		 * @param duration			 Expected easing duration (in frames or seconds).
		 * @return					 The correct value.
		 */
		
		public static float BackIn(float curTime, float duration)
		{
			// 1.70158 sets the overshoot. BackIn dips to roughly -0.1 before it rises.
			float s = 1.70158f;
			return (curTime /= duration) * curTime * ((s + 1.0f) * curTime - s);
		}
		
		/**
		 * Easing equation function for a back (overshooting cubic easing: (s+1)*t^3 - s*t^2) easing out: decelerating from zero velocity.
		 * 
		 * @param curTime	 Current time (in frames or seconds).
		 * @param duration			 Expected easing duration (in frames or seconds).
		 * @return					 The correct value.
		 */
		
		public static float BackOut(float curTime, float duration)
		{
			float s = 1.70158f;
			return ((curTime = curTime / duration - 1.0f) * curTime * ((s + 1.0f) * curTime + s) + 1.0f);
		}
		
		/**
		 * Easing equation function for a back (overshooting cubic easing: (s+1)*t^3 - s*t^2) easing in/out: acceleration until halfway, then deceleration.
		 * 
		 * @param curTime	 Current time (in frames or seconds).
		 * @param duration			 Expected easing duration (in frames or seconds).
		 * @return					 The correct value.
		 */
		
		public static float BackInOut(float curTime, float duration)
		{
			float s = 1.70158f;
			if ((curTime = curTime / (duration / 2.0f)) < 1.0f)
			{
				// s is scaled by 1.525 for the in/out variant to give the overshoot intended for
				// it.
				return 0.5f * (curTime * curTime * (((s *= (1.525f)) + 1.0f) * curTime - s));
			}
			
			float x = 0.5f;
			float t = curTime - 2.0f;
			curTime = t;
			
			return x * (t * curTime * (((s *= (1.525f)) + 1.0f) * curTime + s) + 2.0f);
		}
		
		
		/** BOUNCE **/
		
		/**
		 * Easing equation function for a bounce (exponentially decaying parabolic bounce) easing in: accelerating from zero velocity.
		 * 
		 * @param curTime	 Current time (in frames or seconds).
		 * @param duration			 Expected easing duration (in frames or seconds).
		 * @return					 The correct value.
		 */

		public static float BounceIn(float curTime, float duration)
		{
			// Mirror of BounceOut: BounceIn(t) = 1 - BounceOut(d - t).
			return 1.0f - Easing.BounceOut(duration - curTime, duration);;
		}

		/**
		 * Easing equation function for a bounce (exponentially decaying parabolic bounce) easing out: decelerating from zero velocity.
		 * 
		 * @param curTime	 Current time (in frames or seconds).
		 * @param duration			 Expected easing duration (in frames or seconds).
		 * @return					 The correct value.
		 */

		public static float BounceOut(float curTime, float duration)
		{
			// Four parabolic segments with breakpoints at 1, 2 and 2.5 out of 2.75. Each segment's
			// peak offset (0.75, 0.9375, 0.984375) brings it closer to 1.
			if ((curTime /= duration) < (1.0f / 2.75f))
			{
				return 7.5625f * curTime * curTime;
			}
			else if (curTime < (2.0f / 2.75f))
			{
				return 7.5625f * (curTime -= (1.5f / 2.75f)) * curTime + 0.75f;
			}
			else if (curTime < (2.5f / 2.75f))
			{
				return 7.5625f * (curTime -= (2.25f / 2.75f)) * curTime + 0.9375f;
			}
			
			return 7.5625f * (curTime -= (2.625f / 2.75f)) * curTime + 0.984375f;
		}
		
		/**
		 * Easing equation function for a bounce (exponentially decaying parabolic bounce) easing in/out: acceleration until halfway, then deceleration.
		 * 
		 * @param curTime	 Current time (in frames or seconds).
		 * @param duration			 Expected easing duration (in frames or seconds).
		 * @return					 The correct value.
		 */

		public static float BounceInOut(float curTime, float duration)
		{
			if (curTime < duration / 2.0f)
			{
				// curTime is doubled, so each half runs through a full bounce over the whole
				// duration, then is scaled by 0.5.
				return 0.5f * Easing.BounceIn(curTime * 2.0f, duration);
			}

			return 0.5f + 0.5f * Easing.BounceOut(curTime * 2.0f - duration, duration);
		}
	}
}
