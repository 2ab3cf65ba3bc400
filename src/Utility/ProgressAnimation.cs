/*
 * Coroutines that move a float from start to target, reporting each frame through the setter and
 * ending exactly on the target. Progress runs over a duration in seconds.
 */
using System.Collections;
using UnityEngine;
using System;

namespace ElteVan.Mimicry.Utility
{
    public static class ProgressAnimation
    {
        public static IEnumerator Progress(Action<float> setter, float startValue, float targetValue, float duration)
        {
            if (duration <= 0.0f)
            {
                Debug.LogWarning("Duration equal or less than 0");
                setter.Invoke(targetValue);
                yield break;
            }
            
            var wait = new WaitForEndOfFrame();
            var timer = 0.0f;
            // Timer is the completed fraction: start 0, target 10, duration 2 gives step -10 and
            // values 10×timer; the final call corrects any overshoot past 1.
            var step = startValue - targetValue;
			
            setter.Invoke(startValue);
            while (timer < 1.0f)
            {
                timer += Time.deltaTime / duration;
                setter.Invoke(startValue - step * timer);
                yield return wait;
            }
			
            setter.Invoke(targetValue);
        }

        public static IEnumerator ProgressBySpeed(Action<float> setter, float startValue, float targetValue, float speed)
        {
            var wait = new WaitForEndOfFrame();
            var timer = 0.0f;
            var step = (startValue - targetValue) * speed;
            // This reduces to 1/|speed|, so speed 2 takes 0.5 s; equal start and target make it
            // NaN, which skips the loop.
            var targetTime = Mathf.Abs((startValue - targetValue) / step);

            setter.Invoke(startValue);
            while (timer < targetTime)
            {
                timer += Time.deltaTime;
                setter.Invoke(startValue - step * timer);
                yield return wait;
            }
			
            setter.Invoke(targetValue);
        }
    }
}
