/*
 * Runs a sample-collection mini-game on one level picked from several with the Random extension.
 * Every level is subscribed while the component is enabled, and each handler carries its own
 * level, so events from any level other than the current one are dropped. Each checked sample
 * updates the counter and plays the grab animation and sound. When the count reaches the level's
 * SamplesCount, the success pop-up plays and the game is completed and then closed.
 */
using I2.Loc;
using System.Collections;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using UnityEngine;


namespace ElteVan.Mimicry.MiniGames
{
    public class RetrievePersonalRecords : BaseMiniGame
    {
        [SerializeField] private TakeSamplesView view;
        [SerializeField] private TakeSamplesSound sound;
        [SerializeField] private TakeSamplesLevel[] levels;
        [Space]
        [SerializeField] private MiniGamePopUp popUp;

        [Header("Localization")]
        [SerializeField]
        private LocalizedString successLevelString;

        private Subscriptions subscriptions = new Subscriptions();

        private IMiniGameModel miniGame;
        private TakeSamplesLevel currentLevel;

        private int currentCheckedSamples;

        public override void Reset()
        {
            // currentLevel is null before the first StartGame, hence the conditional call.
            currentLevel?.Reset();
            sound.ToDefault();
        }

        private void OnEnable()
        {
            foreach (var level in levels)
            {
                subscriptions.Add
                (
                    new TakeSamplesLevelsSubscription(level, sample => OnSampleChecked(level, sample))
                );
            }
        }

        private void OnDisable()
        {
            subscriptions.UnsubscribeAll();
        }

        public override void StartGame(IMiniGameModel model)
        {
            miniGame = model;
            // Stops any result sequence left from an earlier run before the new level starts.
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
            if (level != currentLevel) return;

            currentCheckedSamples++;
            view.SetSamplesCounter(currentCheckedSamples);

            // The counter is 1-based while the grab slot is 0-based, so the first sample goes to
            // slot 0.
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
            // The game is reported complete before the pop-up animations and closed only after
            // they finish.
            miniGame.CompleteGame();

            yield return popUp.FadeIn();
            yield return popUp.StartCompleteAnimation(true);

            miniGame.CloseGame();
        }
    }
}
