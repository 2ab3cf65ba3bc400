/*
 * Shows the end-of-match result and lets the local player rate the round. ShowMessage sets the
 * winner line, the reason text and the monster's nickname line from localized strings, and plays
 * the matching win clip. EndPhase timer ticks update the countdown. Three rating buttons send -1,
 * 0 or 1 once per enable; after that they hide and a thank-you text replaces the prompt.
 */
using System;
using ElteVan.Mimicry.Analytics.Events;
using ElteVan.Mimicry.Audio.Constants;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Game.Monster;
using ElteVan.Mimicry.Game.Phases;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Localization;
using ElteVan.Mimicry.Utility.Timer;
using I2.Loc;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

#nullable enable
namespace ElteVan.Mimicry.UI.Game.Screens
{
    public class VictoryScreen : MonoBehaviour
    {
        [SerializeField] protected TMP_Text timerText = null!;

        [SerializeField] private TMP_Text message = null!;
        [SerializeField] private LocalizedString winHuman = null!;
        [SerializeField] private LocalizedString winMonster = null!;
        [SerializeField] private AudioClip audioWinHuman = null!;
        [SerializeField] private AudioClip audioWinMonster = null!;

        [SerializeField] private TMP_Text reasonText = null!;

        [SerializeField] private LocalizedString humansDeadString = null!;
        [SerializeField] private LocalizedString monstersDeadString = null!;
        [SerializeField] private LocalizedString humansEscapedString = null!;
        [SerializeField] private LocalizedString sabotageCompletedString = null!;

        [SerializeField] private TMP_Text monsterText = null!;
        [SerializeField] private LocalizedString monsterString = null!;

        [SerializeField] private TMP_Text rateMatchText = null!;
        [SerializeField] private Button negativeRateButton = null!;
        [SerializeField] private Button neutralRateButton = null!;
        [SerializeField] private Button positiveRateButton = null!;

        /// <summary>
        /// Taken with GetComponent in Awake from the same object; ShowMessage sets its clip and
        /// plays it.
        /// </summary>
        private AudioSource audioSource = null!;

        private LocalizedStrings LocalizedStrings => GameManager.Instance.LocalizedStrings;

        private readonly Subscriptions subscriptions = new Subscriptions();

        private void Awake()
        {
            audioSource = GetComponent<AudioSource>();
        }

        private void OnEnable()
        {
            // Each enable brings the buttons back and restores the prompt, so a rating can be
            // given again on the next showing.
            SetActiveRateButtons(true);
            rateMatchText.text = LocalizedStrings.rateMatch;

            subscriptions
                .Add(TimerManager.Instance.OnTick("EndPhase", OnEndPhaseProgress))
                .Add(negativeRateButton.onClick.Subscribe(() => OnClickRate(-1)))
                .Add(neutralRateButton.onClick.Subscribe(() => OnClickRate(0)))
                .Add(positiveRateButton.onClick.Subscribe(() => OnClickRate(1)));
        }

        /// <summary>
        /// Removing the tick and button handlers here keeps OnEnable from stacking duplicate
        /// subscriptions on the next enable.
        /// </summary>
        private void OnDisable()
        {
            subscriptions.UnsubscribeAll();
        }

        /// <summary>
        /// Shows the EndPhase countdown seconds as received from TimerManager.
        /// </summary>
        private void OnEndPhaseProgress(int timer)
        {
            timerText.text = timer.ToString();
        }

        /// <summary>
        /// Each case assigns all four outputs before the clip plays. An unknown reason throws
        /// ArgumentOutOfRangeException before any audio starts, leaving earlier text in place.
        /// </summary>
        public void ShowMessage(FinishReason reason)
        {
            string monsterName = MonsterManager.Instance.NickName;

            switch (reason)
            {
                case FinishReason.MonstersDead:
                    // LocalizedString fields are assigned to text through their implicit
                    // conversion to string, which gives the translation in the current language.
                    message.text = winHuman;
                    reasonText.text = monstersDeadString;
                    monsterText.text = $"{monsterName} {monsterString}";
                    audioSource.clip = audioWinHuman;
                    break;
                case FinishReason.HumansDead:
                // A hatch escape takes the same branch as all humans dead: monster win, the
                // humans-dead reason and the monster win clip.
                case FinishReason.HumansHatchEscaped:
                    message.text = winMonster;
                    reasonText.text = humansDeadString;
                    monsterText.text = $"{monsterName} {monsterString}";
                    audioSource.clip = audioWinMonster;
                    break;
                case FinishReason.HumansGateEscaped:
                    message.text = winHuman;
                    reasonText.text = humansEscapedString;
                    monsterText.text = $"{monsterName} {monsterString}";
                    audioSource.clip = audioWinHuman;
                    break;
                case FinishReason.SabotageCompleted:
                    message.text = winMonster;
                    reasonText.text = sabotageCompletedString;
                    monsterText.text = $"{monsterName} {monsterString}";
                    audioSource.clip = audioWinMonster;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(reason), reason, null);
            }

            audioSource.Play();
        }

        private void SetActiveRateButtons(bool active)
        {
            negativeRateButton.gameObject.SetActive(active);
            neutralRateButton.gameObject.SetActive(active);
            positiveRateButton.gameObject.SetActive(active);
        }

        /// <summary>
        /// Hiding the buttons right away allows one rating per showing. The rating goes to the
        /// Photon player through SetGameRating and to analytics as a rate_round event.
        /// </summary>
        private void OnClickRate(int rating)
        {
            rateMatchText.text = LocalizedStrings.thanksForReport;
            SetActiveRateButtons(false);
            PhotonNetwork.LocalPlayer.SetGameRating(rating);
            EventBus.Dispatch(new UserEvent("rate_round", rating));
        }
    }
}
