/*
 * Starts and cancels the progress ring's show, hide and progress-drain coroutines, keeping a
 * handle to each one. ShowView and StopScaning both cancel all three first, so the ring is never
 * scaling up and down at the same time.
 */
using UnityEngine;
using ElteVan.Mimicry.Utility;

namespace ElteVan.Mimicry.MiniGames
{
    public class CollectTissueSamplesAnimation : MonoBehaviour
    {
        [SerializeField] private CollectTissueSamplesView view;

        private Coroutine showRoutine;
        private Coroutine hideRoutine;
        private Coroutine removeProgressRoutine;


        public void StopScaning()
        {
            StopTimerAnimations();
            // Hiding the ring and draining its progress run side by side.
            hideRoutine = StartCoroutine(view.Hide());
            removeProgressRoutine = StartCoroutine(view.RemoveProgress());
        }

        public void ShowView()
        {
            StopTimerAnimations();
            // The show coroutine is stored in showRoutine, so StopTimerAnimations can cancel it.
            showRoutine = StartCoroutine(view.Show());
        }

        public void StopAll()
        {
            StopAllCoroutines();
            // StopAllCoroutines leaves the handles set; clearing them keeps StopTimerAnimations
            // from acting on coroutines that have already stopped.
            showRoutine = hideRoutine = removeProgressRoutine = null;
        }

        public void StopTimerAnimations()
        {
            CoroutineUtils.StopCoroutine(ref showRoutine, this);
            CoroutineUtils.StopCoroutine(ref hideRoutine, this);
            CoroutineUtils.StopCoroutine(ref removeProgressRoutine, this);
        }
    }
}
