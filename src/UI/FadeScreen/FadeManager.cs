/*
 * Each fade is a coroutine wrapped by Complete, which clears routine and completes the fade's task
 * when it ends. Fades use unscaled time, so they also run while Time.timeScale is 0.
 */
using System.Collections;
using System.Threading.Tasks;
using UnityEngine;

namespace ElteVan.Mimicry.UI.FadeScreen
{
    /// <summary>
    /// Full-screen black cover: FadeIn covers the screen, FadeOut uncovers it. A new fade stops
    /// the running one, whose task then completes at once.
    /// </summary>
    public class FadeManager : MonoBehaviour
    {
        private const float DefaultDuration = 0.5f;

        // Inspector

        [SerializeField] private CanvasGroup canvasGroup;

        // Fields

        private Coroutine routine;
        private TaskCompletionSource<bool> promise;

        // Methods

        public Task FadeIn(float duration = DefaultDuration) => Run(FadeInRoutine(duration));

        public Task FadeOut(float duration) => Run(FadeOutRoutine(duration));

        public IEnumerator FadeInRoutine(float duration) => FadeRoutine(1f, duration);

        public IEnumerator FadeOutRoutine(float duration) => FadeRoutine(0f, duration);

        private Task Run(IEnumerator fade)
        {
            if (routine != null)
            {
                StopCoroutine(routine);
            }

            // The stopped coroutine never reaches its own TrySetResult, so the old task is
            // finished here.
            promise?.TrySetResult(true);
            var current = promise = new TaskCompletionSource<bool>();
            routine = StartCoroutine(Complete(fade, current));
            return current.Task;
        }

        private IEnumerator Complete(IEnumerator fade, TaskCompletionSource<bool> current)
        {
            yield return fade;
            routine = null;
            current.TrySetResult(true);
        }

        private IEnumerator FadeRoutine(float target, float duration)
        {
            canvasGroup.blocksRaycasts = true;
            // Starting from the current alpha lets an interrupted fade carry on: stopped at 0.6, a
            // FadeOut goes from 0.6 to 0 over the full duration.
            var start = canvasGroup.alpha;
            // A duration of 0 or less skips the loop, so alpha jumps straight to target without
            // dividing by zero.
            for (var time = 0f; time < duration; time += Time.unscaledDeltaTime)
            {
                canvasGroup.alpha = Mathf.Lerp(start, target, time / duration);
                yield return null;
            }

            canvasGroup.alpha = target;
            // Input is blocked during every fade and afterwards only while the cover is visible;
            // after a fade to 0, clicks pass through.
            canvasGroup.blocksRaycasts = target > 0f;
        }
    }
}
