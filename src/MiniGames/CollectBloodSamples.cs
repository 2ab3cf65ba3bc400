/*
 * Blood-sample mini-game. The container spawns full ampoules, the player drags one onto another,
 * and EndDrag pours between them when CanTransfuse allows; otherwise the dragged ampoule goes
 * home. The goal is for the target ampoule to hold exactly TargetVolume. The target's max is the
 * total spawned volume, but its fill image is scaled to TargetVolume. Drag subscriptions are
 * dropped and rebuilt on each StartGame, and the return button refills everything.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events.Subscriptions;

namespace ElteVan.Mimicry.MiniGames
{
    public class CollectBloodSamples : BaseMiniGame
    {
        [SerializeField] private AmpoulesContainer container;
        [SerializeField] private CollectBloodSamplesView view;
        [SerializeField] private CollectBloodSound sound;

        [SerializeField] private Ampoule targetAmpoule;
        [SerializeField] private Button returnButton;

        [SerializeField] private float waitToReturn = 1f;

        private IMiniGameModel miniGame;

        /// <summary>
        /// One drag subscription per spawned ampoule, removed in Clear before the container
        /// destroys the ampoules.
        /// </summary>
        private readonly Subscriptions subscriptions = new Subscriptions();

        private void OnEnable()
        {
            // Adding and removing in the enable pair keeps at most one listener while enabled.
            returnButton.onClick.AddListener(ReturnAll);
        }

        private void OnDisable()
        {
            returnButton.onClick.RemoveListener(ReturnAll);
        }

        public override void Reset()
        {
            view.ToDefault();
            StopAllCoroutines();
        }

        public override void StopGame()
        {
            Reset();
        }

        public override void StartGame(IMiniGameModel model)
        {
            miniGame = model;
            view.ToDefault();
            StopAllCoroutines();

            Clear();

            container.Spawn();

            targetAmpoule.Clear();
            targetAmpoule.SetValue(decimal.Zero);
            targetAmpoule.SetMaxValue(container.MaxVolume);

            view.SetVolume(0, (float)container.TargetVolume);

            container.SetUpdatingAmpoules(true);

            foreach (var ampoule in container.Ampoules)
            {
                // Each foreach iteration gets its own ampoule variable, so each handler refers to
                // the ampoule it was made for.
                subscriptions.Add(new DragSubscription(ampoule, x => StartDrag(ampoule), x => EndDrag(ampoule)));
            }
        }

        private void Clear()
        {
            subscriptions.UnsubscribeAll();
            container.Clear();
        }

        private void ReturnAll()
        {
            // Only acts once something has been poured; it refills every spawned ampoule to its
            // starting volume and empties the target.
            if (targetAmpoule.Value != decimal.Zero)
            {
                foreach (var item in container.Ampoules)
                {
                    item.SetValue(item.MaxValue);
                }

                targetAmpoule.SetValue(decimal.Zero);
                view.SetVolume(0, (float)container.TargetVolume);

                sound.PlayRestart();
            }
        }

        private void StartDrag(Ampoule ampoule)
        {
            // Moving the ampoule to the last sibling draws it above the others while dragged.
            ampoule.transform.SetAsLastSibling();
            sound.PlayGrab();

            // Freezes every other ampoule so only the dragged one moves.
            container.SetUpdatingAmpoules(false, ampoule);
        }

        private void EndDrag(Ampoule ampoule)
        {
            container.SetUpdatingAmpoules(true);
            if (ampoule.TryGetNearestAmpoule(out var otherAmpoule) && ampoule.CanTransfuse(otherAmpoule))
            {
                ampoule.Transfuse(otherAmpoule);
                StartCoroutine(TransfuseAnimation(ampoule, otherAmpoule));

                if (ampoule == targetAmpoule || otherAmpoule == targetAmpoule)
                {
                    // Fill is measured against TargetVolume, so 3 of 5 shows 0.6.
                    targetAmpoule.SetFillAmount((float)targetAmpoule.Value / (float)container.TargetVolume);
                    view.SetVolume((float)targetAmpoule.Value, (float)container.TargetVolume);
                }

                // Checked after every pour, including pours that don't involve the target.
                if (targetAmpoule.Value > container.TargetVolume)
                {
                    sound.PlayOwerflow();
                }
                else
                {
                    sound.PlayTransfuse();
                }
            }
            else
            {
                // With no valid partner, the ampoule tweens home with updating switched off.
                StartCoroutine(container.ReturnAmpoule(ampoule));
            }
        }

        private bool CheckComplete()
        {
            return targetAmpoule.Value == container.TargetVolume;
        }

        private IEnumerator TransfuseAnimation(Ampoule from, Ampoule to)
        {
            // An exact match sends the dragged ampoule home and runs completion. Otherwise it
            // moves home, and an error plays if another ampoule has overfilled the target.
            if (CheckComplete()) 
            {
                StartCoroutine(container.ReturnAmpoule(from));
                yield return Complete();
            }
            else
            {
                StartCoroutine(container.MoveAmpoule(from));
                if (from != targetAmpoule && targetAmpoule.Value > container.TargetVolume)
                {
                    sound.PlayError();
                }
            }
        }

        private IEnumerator Complete()
        {
            // The model is completed first and closed only after the view's completion animation
            // ends.
            miniGame.CompleteGame();

            sound.PlayComplete();
            yield return view.Complete();
            miniGame.CloseGame();
        }
    }
}
