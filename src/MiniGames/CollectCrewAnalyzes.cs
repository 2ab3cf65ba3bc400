/*
 * Runs a drag-and-drop mini-game where several spawned samples are dragged onto a target place,
 * and only the one sample the spawner hands back as valid is accepted. StartGame spawns the
 * samples, shows the valid sample's text on the place and subscribes to each sample's drag events.
 * Dropping a sample calls TrySetAnalyzes, which pushes a wrong sample away from the place or
 * starts SettingAnalyzes for the valid one. That coroutine reports completion to the model, plays
 * the success pop-up, and then closes the game. Reset and StopGame stop coroutines, drop the
 * subscriptions and destroy the spawned samples.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using I2.Loc;

using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;

namespace ElteVan.Mimicry.MiniGames
{
    public class CollectCrewAnalyzes : BaseMiniGame
    {
        [SerializeField] private MiniGamePopUp popUp;
        [SerializeField] private AnalyzesSpawner spawner;
        [SerializeField] private AnalyzesPlace analyzesPlace;

        [SerializeField] private float pushForce;

        [SerializeField] private LocalizedString successLevelString;

        [Header("Sound")]
        [SerializeField] private AudioSource audioSource;

        [SerializeField] private AudioClip successClip;
        [SerializeField] private AudioClip setAnalyzes;
        [SerializeField] private AudioClip drop;

        private IMiniGameModel miniGame;

        /// <summary>
        /// Spawned instances kept so DestroyAnalyzes can destroy them; StartGame replaces the list
        /// with a new spawn.
        /// </summary>
        private List<Analyzes> analyzes = new List<Analyzes>();
        private Analyzes valideAnalyze;
        private Subscriptions subscription = new Subscriptions();

        public override void Reset()
        {
            StopAllCoroutines();
            // Subscriptions are removed before the samples are destroyed, so no drag callback is
            // left pointing at a destroyed object.
            subscription.UnsubscribeAll();
            DestroyAnalyzes();
            valideAnalyze = null;
        }

        public override void StopGame()
        {
            Reset();
        }

        public override void StartGame(IMiniGameModel model)
        {
            miniGame = model;

            StopAllCoroutines();
            popUp.Hide();
            // The out parameter gives the sample that counts as correct; TrySetAnalyzes compares
            // against it by reference.
            analyzes = spawner.Spawn(out valideAnalyze);
            analyzesPlace.SetAnalyzesText(valideAnalyze.AnalyzesText);

            foreach (Analyzes analyze in analyzes)
            {
                analyze.SetUpdating(true);
                // Each foreach iteration has its own loop variable in C#, so every lambda captures
                // its own sample rather than the last one.
                subscription.Add(new DragSubscription(analyze, null, x => TrySetAnalyzes(analyze), null, () => SelectAnalyzes(analyze)));
            }
        }

        private void SelectAnalyzes(Analyzes analyze)
        {
            // Moving the sample to the last sibling draws it over the others while dragged.
            analyze.transform.SetAsLastSibling();
        }

        private void TrySetAnalyzes(Analyzes analyze)
        {
            audioSource.PlayOneShot(drop);
            // A drop that misses the place only plays the drop sound.
            if (analyzesPlace.IsAnalyzesCollide(analyze))
            {
                if (analyze == valideAnalyze)
                    StartCoroutine(SettingAnalyzes(analyzesPlace, analyze));
                else
                {
                    // Points from the place's centre out to the sample, so the push moves the
                    // sample away. For example, an offset of (3, 4) normalizes to (0.6, 0.8).
                    Vector3 pushDirecton = (analyze.transform.position - analyzesPlace.transform.position).normalized;
                    analyze.Push(pushDirecton, pushForce);
                }
            }
        }

        private void DestroyAnalyzes()
        {
            if (analyzes.Count > 0)
            {
                foreach (var value in analyzes)
                {
                    Destroy(value.gameObject);
                }
                analyzes = new List<Analyzes>();
            }
        }

        private IEnumerator SettingAnalyzes(AnalyzesPlace place, Analyzes analyze)
        {
            // Updating is switched off before the place pulls the sample in.
            analyze.SetUpdating(false);
            audioSource.PlayOneShot(setAnalyzes);
            yield return place.GrabElement(analyze);
            // Completion is reported to the model before the pop-up plays, and CloseGame runs only
            // after the pop-up animation has finished.
            miniGame.CompleteGame();
            audioSource.PlayOneShot(successClip);
            yield return Complete();
            miniGame.CloseGame();
        }

        private IEnumerator Complete()
        {
            popUp.ClearProgress();
            popUp.SetLocalize(successLevelString);
            yield return popUp.FadeIn();
            yield return popUp.StartCompleteAnimation(true);
        }
    }
}
