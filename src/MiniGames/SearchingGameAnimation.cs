/*
 * Holds handles to the scan view's show, hide and progress-removal coroutines so that a new
 * request cancels whichever of them is still running. Grab animations are started without a
 * handle, so StopTimerAnimations leaves them running and only StopAll stops them.
 */
using ElteVan.Mimicry.Utility;
using UnityEngine;


namespace ElteVan.Mimicry.MiniGames
{
    public class SearchingGameAnimation : MonoBehaviour
    {
        [SerializeField] private SearchingGameView view;

        private Coroutine showRoutine;
        private Coroutine hideRoutine;
        private Coroutine removeProgressRoutine;

        public void StopScaning()
        {
            StopTimerAnimations();
            hideRoutine = StartCoroutine(view.Hide());
            // Hiding the view and clearing its progress run side by side.
            removeProgressRoutine = StartCoroutine(view.RemoveProgress());
        }

        public void ShowView()
        {
            StopTimerAnimations();
            // Show is stored in showRoutine, so StopTimerAnimations can cancel it.
            showRoutine = StartCoroutine(view.Show());
        }

        public void StartGrab(InfectedCell cell, int index)
        {
            StartCoroutine(view.GrabCell(cell, index));
        }

        public void StopAll()
        {
            StopAllCoroutines();
            // StopAllCoroutines leaves the stored handles set, so they are cleared here.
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
