/*
 * Runs a drag game in which each spawned wrench must be dropped onto its paired screw. The spawner
 * returns the wrench-to-screw map, and each wrench gets a drag subscription whose start raises it
 * to the top and whose end tests overlap with its screw. A hit hides both and counts toward
 * successCount, while a miss animates the wrench back to its spawn point. StartGame resets first,
 * destroying old wrenches and reshowing screws, and then generates new ones.
 */
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility;
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class DisinfectVentilation : BaseMiniGame
    {
        [SerializeField]
        private DisinfectVentilationSpawner spawner;
        [SerializeField]
        private DisinfectVentilationSound sound;
        [SerializeField]
        private MiniGamePopUp popUp;
        [SerializeField]
        private LocalizedString doneTerm;
        /// <summary>
        /// Number of correct drops that finishes the level. It is set separately from how many
        /// wrenches spawn.
        /// </summary>
        [SerializeField]
        private int successCount = 4;

        private IMiniGameModel miniGame;
        private int currentSuccessCount;
        /// <summary>
        /// A wrench maps to null when there were fewer screws than spawn positions, and such a
        /// wrench can never score.
        /// </summary>
        private Dictionary<Wrench, Screw> wrenchesScrews = new Dictionary<Wrench, Screw>();
        private Subscriptions subscription = new Subscriptions();

        public override void Reset()
        {
            currentSuccessCount = 0;
            StopAllCoroutines();
            popUp.Hide();
            popUp.ClearProgress();
            Clear();
        }

        private void OnDestroy()
        {
            subscription.UnsubscribeAll();
        }

        public override void StartGame(IMiniGameModel model)
        {
            miniGame = model;
            Reset();
            GenerateWrenches();
            SetUpdating(true);
        }

        public override void StopGame()
        {
            // Unlike Reset, this leaves wrenches and subscriptions in place; they are cleared by
            // the next StartGame.
            StopAllCoroutines();
            popUp.Hide();
        }

        private void GenerateWrenches()
        {
            wrenchesScrews = spawner.GenerateWrenches();

            foreach (var wrench in wrenchesScrews.Keys)
                subscription.Add(new DragSubscription(wrench, _ => StartDrag(wrench), _ => TrySetWrench(wrench), null, null));
        }

        private void SetUpdating(bool updating)
        {
            foreach (var wrench in wrenchesScrews.Keys)
                wrench.SetUpdating(updating);
        }

        private void StartDrag(Wrench wrench)
        {
            // As the last sibling, the wrench draws above the other wrenches while it is dragged.
            wrench.transform.SetAsLastSibling();
            sound.PlayGrabKey();
        }

        private void TrySetWrench(Wrench wrench)
        {
            sound.PlayDropKey();
            // A missing key leaves screw null, which falls through to the miss branch.
            wrenchesScrews.TryGetValue(wrench, out var screw);

            if (screw && screw.Collider.bounds.Intersects(wrench.Bounds))
            {
                currentSuccessCount++;
                SuccessWrench(wrench);

                // With the default of 4, the fourth correct drop starts the success sequence.
                if (currentSuccessCount >= successCount)
                    StartCoroutine(SuccessLevel());
            }
            else
            {
                StartCoroutine(ReturnWrench(wrench));
                sound.PlayFail();
            }
        }

        private void Clear()
        {
            // Drag callbacks are detached before their wrenches are destroyed.
            subscription.UnsubscribeAll();

            foreach (var wrench in wrenchesScrews.Keys)
                Destroy(wrench.gameObject);

            foreach (var screw in wrenchesScrews.Values)
                if (screw)
                    screw.gameObject.SetActive(true);

            wrenchesScrews.Clear();
        }

        private void SuccessWrench(Wrench wrench)
        {
            sound.PlayRotateScrew();
            wrench.gameObject.SetActive(false);
            // The screw is hidden as well, and Clear shows it again on the next reset.
            wrenchesScrews[wrench].gameObject.SetActive(false);
        }

        private IEnumerator ReturnWrench(Wrench wrench)
        {
            // Dragging is off during the return so the wrench can't be grabbed mid-move.
            wrench.SetUpdating(false);
            yield return wrench.MoveToStartPosition();
            wrench.SetUpdating(true);
        }

        private IEnumerator SuccessLevel()
        {
            miniGame.CompleteGame();
            // The pop-up waits for the configured duration of the completion sound.
            yield return sound.CompleteSound();
            
            sound.PlaySuccess();
            popUp.ClearProgress();
            popUp.SetLocalize(doneTerm);
            yield return popUp.FadeIn();
            yield return popUp.StartCompleteAnimation(true);
            miniGame.CloseGame();
        }
    }
}
