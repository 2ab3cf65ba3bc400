/*
 * Runs a memory-style selection mini game. StartGame picks a hidden combination, shows it in the
 * views, then deals the combination plus distinct decoys across the selectable segments in random
 * positions. Segment clicks go through subscriptions made in OnEnable to the subclass's
 * OnSegmentSelected, which judges the answer and starts ShowSuccess or ShowFail. Clear stops
 * running result coroutines and hides the popup. StopGame and Reset both clear and reset the
 * segments, so the same component can be restarted with a new model.
 */
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public abstract class SelectionGame<TData, TView, TSelectable> : BaseMiniGame where TSelectable : ISelectable
    {
        [SerializeField] protected TurnOnCryocapsulesSound Sound;
        [SerializeField] protected MiniGamePopUp PopUp;
        [SerializeField] protected TSelectable[] SelectableSegments;
        [SerializeField] protected TData[] SegmentsData;
        [SerializeField] protected TView[] SegmentsViews;
        [SerializeField] protected LocalizedString SuccessLevelString;
        [SerializeField] protected LocalizedString FailLevelString;
        
        private IMiniGameModel miniGame;

        private readonly Subscriptions subscriptions = new Subscriptions();
        protected List<TData> CurrentSegmentsData;
        protected TData[] CurrentCombination;


        public override void Reset()
        {
            Clear();
            ResetSegments();
        }
        
        private void OnEnable()
        {
            foreach (var selectable in SelectableSegments)
            {
                // Each iteration captures its own selectable, so every handler reports the segment
                // that was clicked.
                subscriptions.Add(new SelectableSubscription(selectable, () => { OnSegmentSelected(selectable); }));
            }
        }

        private void OnDisable()
        {
            subscriptions.UnsubscribeAll();
        }

        /// <summary>
        /// CodeSetting must run before SegmentsSetting, which builds the dealt segments from
        /// CurrentCombination.
        /// </summary>
        public override void StartGame(IMiniGameModel model)
        {
            miniGame = model;
            Clear();
            CodeSetting();
            SegmentsSetting();
        }

        public override void StopGame()
        {
            Reset();
        }

        protected abstract void OnSegmentSelected(TSelectable segment);

        protected abstract void RandomSegment(TSelectable segment, TData data);

        protected abstract void ResetSegment(TSelectable segment);

        protected virtual void OnClear()
        { }

        protected virtual void OnViewInitialize(TView view, TData data)
        { }

        /// <summary>
        /// Picks a distinct data item for each view without replacement. For example, with 6 data
        /// items and 3 views, the combination holds 3 different items in view order.
        /// </summary>
        protected void CodeSetting()
        {
            CurrentCombination = new TData[SegmentsViews.Length];
            var possibleOptions = SegmentsData.ToList();
            
            var index = 0;
            foreach (var view in SegmentsViews)
            {
                var answer = possibleOptions.Random();
                possibleOptions.Remove(answer);
                OnViewInitialize(view, answer);
                CurrentCombination[index] = answer;
                index++;
            }
        }

        private void SegmentsSetting()
        {
            ResetSegments();

            // Starts from the combination so every answer is guaranteed to be among the segments.
            CurrentSegmentsData = CurrentCombination.ToList();

            var possibleOptions = SegmentsData.ToList();
            // Adds decoys until there is one item per segment. Draws already in the combination
            // are removed from the pool but skipped. For example, with 3 answers and 5 segments,
            // two distinct extra items are added.
            while (CurrentSegmentsData.Count < SelectableSegments.Length)
            {
                var randomData = possibleOptions.Random();
                possibleOptions.Remove(randomData);
                if (!CurrentSegmentsData.Contains(randomData))
                {
                    CurrentSegmentsData.Add(randomData);
                }
            }

            RandomSelectableSegments();
        }

        protected void RandomSelectableSegments()
        {
            // Each item goes to exactly one segment, so positions change while the dealt set stays
            // the same.
            var possibleOptions = new List<TData>(CurrentSegmentsData);
            foreach (var segment in SelectableSegments)
            {
                var randomData = possibleOptions.Random();
                possibleOptions.Remove(randomData);
                RandomSegment(segment, randomData);
            }
        }

        protected void ResetSegments()
        {
            foreach (var segment in SelectableSegments)
            {
                ResetSegment(segment);
            }
        }

        private void Clear()
        {
            // Stops any running ShowSuccess or ShowFail, so a restart can't be interrupted by a
            // stale result sequence.
            StopAllCoroutines();
            PopUp.ClearProgress();
            PopUp.Hide();

            CurrentCombination = new TData[] { };

            OnClear();
        }

        protected IEnumerator ShowSuccess()
        {
            Sound.PlayFinal();
            Sound.PlaySuccess();
            PopUp.ClearProgress();
            PopUp.SetLocalize(SuccessLevelString);
            // Completion is reported before the animations, and CloseGame runs only after the
            // popup has finished animating.
            miniGame.CompleteGame();
            
            yield return PopUp.FadeIn();

            yield return PopUp.StartCompleteAnimation(true);

            miniGame.CloseGame();
        }

        protected IEnumerator ShowFail()
        {
            Sound.PlayFail();
            PopUp.ClearProgress();
            PopUp.SetLocalize(FailLevelString);

            yield return PopUp.FadeIn();
            yield return PopUp.StartCompleteAnimation(false);
            
            // Segments are reset and reshuffled while the popup covers them. The combination is
            // kept, so the player retries the same sequence in new positions.
            ResetSegments();
            RandomSelectableSegments();
            
            yield return PopUp.FadeOut();
            PopUp.Hide();
        }
    }
}
