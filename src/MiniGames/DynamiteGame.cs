/*
 * Runs a drag game in which dynamite pieces are dropped onto a sticks place and a scotch place.
 * The spawner supplies the pieces and a map from each valid piece to its target place. A piece
 * dropped while overlapping any place is either animated into its own target or pushed away from
 * the nearest place if it has none. After each grab, if both places have deactivated, the wick
 * appears, completion is reported and the pop-up plays before the game closes.
 */
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static ElteVan.Mimicry.MiniGames.DynamiteSpawner;

namespace ElteVan.Mimicry.MiniGames
{
    public class DynamiteGame : BaseMiniGame
    {
        [SerializeField]
        private MiniGamePopUp popUp;
        [SerializeField]
        private DynamiteSpawner spawner;
        [SerializeField]
        private Image wick;
        [SerializeField]
        private SticksPlace sticksPlace;
        [SerializeField]
        private ScotchPlace scotchPlace;
        [SerializeField]
        private Transform places;
        [SerializeField]
        private float pushForce;
        [SerializeField]
        private LocalizedString successLevelString;
        [Header("Sound")]
        [SerializeField]
        private AudioSource audioSource;
        [SerializeField]
        private AudioClip successClip;
        [SerializeField]
        private AudioClip setDynamite;
        [SerializeField]
        private AudioClip drop;
        [SerializeField]
        private AudioClip grab;

        /// <summary>
        /// Pieces missing from this map are pushed away when dropped on a place.
        /// </summary>
        private Dictionary<DynamiteElement, DynamitePlace> validElements = new Dictionary<DynamiteElement, DynamitePlace>();
        private Subscriptions subscription = new Subscriptions();
        private DynamiteElement[] spawnedElements;
        private IMiniGameModel miniGame;
        /// <summary>
        /// Set once the success sequence starts, and cleared only by StartGame.
        /// </summary>
        private bool completed;

        public override void Reset()
        {
            StopAllCoroutines();
            subscription.UnsubscribeAll();
            validElements = new Dictionary<DynamiteElement, DynamitePlace>();
            // The places go back to first sibling so they draw behind the pieces; Complete later
            // moves them last.
            places.SetSiblingIndex(0);
            DestroyElements();
            wick.enabled = false;
            sticksPlace.Reset();
            scotchPlace.Reset();
        }

        public override void StopGame()
        {
            Reset();
        }

        public override void StartGame(IMiniGameModel model)
        {
            miniGame = model;
            StopAllCoroutines();
            completed = false;
            places.SetSiblingIndex(0);
            popUp.Hide();
            var result = spawner.Spawn(sticksPlace, scotchPlace);
            validElements = result.ValidElements;
            spawnedElements = result.Spawned.ToArray();
            foreach (var element in result.Spawned)
            {
                element.SetUpdating(true);
                // Drag end tries to place the piece, and the last callback raises it and plays the
                // grab sound.
                subscription.Add(new DragSubscription(element, null, _ => TrySetElement(element), null, () => SelectElement(element)));
            }
        }

        private void SelectElement(DynamiteElement element)
        {
            audioSource.PlayOneShot(grab);
            element.transform.SetAsLastSibling();
        }

        private void TrySetElement(DynamiteElement element)
        {
            audioSource.PlayOneShot(drop);
            // A drop that overlaps no place does nothing, so the piece stays where it fell.
            if (element.TryGetNearestPlace(out var place))
            {
                if (validElements.TryGetValue(element, out DynamitePlace validPlace))
                {
                    // The piece goes to its mapped place even when the nearest overlapped place is
                    // the other one.
                    StartCoroutine(SettingElement(validPlace, element));
                }
                else
                {
                    // The push points from the place's centre toward the piece.
                    var direction = (element.transform.position - place.transform.position).normalized;
                    element.Push(direction, pushForce);
                }
            }
        }

        private void DestroyElements()
        {
            if(spawnedElements.Length > 0)
            {
                foreach (var element in spawnedElements)
                    Destroy(element.gameObject);

                // Replaced with an empty array so a later call skips the loop.
                spawnedElements = new DynamiteElement[0];
            }
        }

        private IEnumerator SettingElement(DynamitePlace place, DynamiteElement element)
        {
            // Updating is turned off so dragging and trigger tracking stop while the grab
            // animates.
            element.SetUpdating(false);
            audioSource.PlayOneShot(setDynamite);
            yield return place.GrabElement(element);

            // Both places must be filled; each place deactivates itself when it is done. Only
            // the first grab to find both done completes the game.
            if (!sticksPlace.IsActive && !scotchPlace.IsActive && !completed)
            {
                completed = true;
                wick.enabled = true;
                miniGame.CompleteGame();
                audioSource.PlayOneShot(successClip);
                yield return Complete();
                miniGame.CloseGame();
            }
        }

        private IEnumerator Complete()
        {
            // Moving the places to last sibling makes them draw above the pieces during the
            // finale.
            places.SetAsLastSibling();
            popUp.ClearProgress();
            popUp.SetLocalize(successLevelString);
            yield return popUp.FadeIn();
            yield return popUp.StartCompleteAnimation(true);
        }
    }
}
