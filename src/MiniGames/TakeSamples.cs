/*
 * Runs the sample-collecting mini game. StartGame picks one level, and each sample checked in it
 * bumps a counter, animates into the collected panel and plays a sound. Handlers for all levels
 * stay subscribed while this component is enabled, so OnSampleChecked drops checks from any level
 * other than the current one. When the count reaches the level's SamplesCount, the game is marked
 * complete and the success pop-up plays before the game is closed.
 */
using System.Collections;
using System.Collections.Generic;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using I2.Loc;
using UnityEngine;
using ElteVan.Mimicry.Utility.Extensions;

namespace ElteVan.Mimicry.MiniGames
{
    public class TakeSamples : BaseMiniGame
    {
        [SerializeField] private TakeSamplesView view;
        [SerializeField] private TakeSamplesSound sound;
        [SerializeField] private TakeSamplesLevel[] levels;
        [SerializeField] private MiniGamePopUp popUp;
        [SerializeField] private LocalizedString successLevelString;

        private Subscriptions subscriptions = new();

        private IMiniGameModel miniGame;
        private TakeSamplesLevel currentLevel;
        private int currentCheckedSamples;

        public override void Reset()
        {
            currentLevel?.Reset();
            sound.ToDefault();
        }

        private void OnEnable()
        {
            foreach (var level in levels)
            {
                // One subscription per level, with the level captured in the lambda so the handler
                // knows where the check came from.
                subscriptions.Add(new TakeSamplesLevelsSubscription(level, (sample) =>
                {
                    OnSampleChecked(level, sample);
                }));
            }
        }
        private void OnDisable()
        {
            subscriptions.UnsubscribeAll();
        }
        
        public override void StartGame(IMiniGameModel model)
        {
            miniGame = model;
            
            // Cancels grab and result coroutines left over from a previous run.
            StopAllCoroutines();
            
            sound.Reinitialize();
            
            view.ToDefault();
            popUp.Hide();

            currentLevel = levels.Random();
            currentLevel.StartLevel();
            currentCheckedSamples = 0;
        }
        public override void StopGame()
        {
            Reset();
        }

        private void OnSampleChecked(TakeSamplesLevel level, LevelSample sample)
        {
            if (level != currentLevel)
                return;
            
            currentCheckedSamples++;
            
            view.SetSamplesCounter(currentCheckedSamples);
            // The index is zero-based, so the first checked sample flies to collected slot 0.
            StartCoroutine(view.GrabSample(sample, currentCheckedSamples - 1));
            
            sound.PlayTakeSample();
            
            if (currentCheckedSamples >= currentLevel.SamplesCount)
            {
                sound.PlaySuccess();
                StartCoroutine(ShowResult());
            }
        }
        private IEnumerator ShowResult()
        {
            popUp.ClearProgress();
            popUp.SetLocalize(successLevelString);
            
            // Completion is reported before the pop-up animation, and the game closes only after
            // that animation finishes.
            miniGame.CompleteGame();
            
            yield return popUp.FadeIn();
            yield return popUp.StartCompleteAnimation(true);
            
            miniGame.CloseGame();
        }
    }
}
