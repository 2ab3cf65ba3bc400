/*
 * Runs the SOS Morse mini game: StartGame plays a randomly chosen level on the Morse track, and
 * the track's events drive the sound and fail markers until the track reports its end. While a
 * non-space segment is being checked, a looped checking clip plays; a successful segment or a fail
 * stops that loop, and a fail also marks the view and plays a miss sound. At the end, a success
 * completes and closes the game through the model. A failure shows the popup, resets everything
 * and starts a fresh attempt with the same model.
 */
using ElteVan.Mimicry.Settings.Audio;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using I2.Loc;
using System.Collections;
using UnityEngine;
using static ElteVan.Mimicry.MiniGames.MorseTrack;
using Subscriptions = ElteVan.Mimicry.Utility.Events.Subscriptions.Subscriptions;
using static ElteVan.Mimicry.Utility.Extensions.EnumerableExtension;
using static ElteVan.Mimicry.Utility.Extensions.AudioSourceExtension;

namespace ElteVan.Mimicry.MiniGames
{
    public class SendSOS : BaseMiniGame
    {
        [SerializeField] private SendSOSView view;
        [SerializeField] private MorseTrack morseTrack;
        [SerializeField] private SOSGameData[] levelDatas;
        [SerializeField] private MiniGamePopUp popUp;
        [SerializeField] private LocalizedString successLevelString;
        [SerializeField] private LocalizedString failedLevelString;

        [Header("Sound")]
        [SerializeField] private AudioSource audioSource;
        [SerializeField] private AudioClip successClip;
        [SerializeField] private AudioClip failClip;
        [SerializeField] private AudioClip missCode;
        [SerializeField] private AudioClip checkingLoopedClip;
        [SerializeField] private float successLoopedDelay;

        private IMiniGameModel miniGame;
        private Subscriptions subscriptions = new Subscriptions();
        private bool checkingSoundProcess;
        
        public override void Reset()
        {
            morseTrack.Reset();
            view.Reset();
            popUp.Hide();
        }

        private void OnEnable()
        {
            // The subscription is added on each enable and removed on disable, so track events
            // reach this game only while it is enabled.
            subscriptions.Add(new MorseTrackSubscription(
                morseTrack, OnTrackEnd, OnFail, OnSuccessSegment, OnCheckingStart));
        }

        private void OnDisable()
        {
            subscriptions.UnsubscribeAll();
        }

        public override void StartGame(IMiniGameModel model)
        {
            miniGame = model;
            popUp.Hide();
            // Every start, including a retry after a failure, may pick a different level because
            // the choice is random.
            morseTrack.PlayTrack(levelDatas.Random());
        }
        
        public override void StopGame()
        {
            // Stopping coroutines first keeps a pending ShowResult from restarting or closing the
            // game after it was stopped.
            StopAllCoroutines();
            Reset();
        }
        
        private void OnTrackEnd(bool isSuccesEnd)
        {
            StartCoroutine(ShowResult(isSuccesEnd));
        }

        private void OnCheckingStart(MorseSymbols morseType)
        {
            // Space segments get no checking sound.
            if (morseType == MorseSymbols.Space)
            {
                return;
            }
            
            PlayCheckingSound();
        }
        
        private void OnSuccessSegment(MorseSymbols morseType)
        {
            if (morseType == MorseSymbols.Space)
            {
                return;
            }
            // Detaches the looped checking clip and turns looping off, ending the sound that
            // PlayCheckingSound started.
            audioSource.clip = null;
            audioSource.loop = false;
        }

        private void OnFail(int failCount)
        {
            audioSource.clip = null;
            audioSource.loop = false;
            
            // failCount is treated as a running total: markers 0 through failCount - 1 are checked
            // on each call.
            view.SetFailMarkers(failCount);
            audioSource.PlayOneShot(missCode);
        }

        private void PlayCheckingSound()
        {
            audioSource.Play(checkingLoopedClip, true);
        }

        private IEnumerator ShowResult(bool isSucces)
        {
            popUp.ClearProgress();
            if (isSucces)
            {
                popUp.SetLocalize(successLevelString);
                audioSource.PlayOneShot(successClip);
                // CompleteGame is reported before the popup animations run, while CloseGame waits
                // until they finish.
                miniGame.CompleteGame();
                
                yield return popUp.FadeIn();
                yield return popUp.StartCompleteAnimation(true);
                
                miniGame.CloseGame();
            }
            else
            {
                popUp.SetLocalize(failedLevelString);
                audioSource.PlayOneShot(failClip);
                
                yield return popUp.FadeIn();
                yield return popUp.StartCompleteAnimation(false);
                
                yield return popUp.FadeOut();
                // After the fail popup fades out, Reset clears the track, the markers and the
                // popup, and StartGame reuses the stored model for a new attempt.
                Reset();
                StartGame(miniGame);
            }
        }
    }
}
