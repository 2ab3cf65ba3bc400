/*
 * After a match, checks whether the player gained a level and, if so, plays an animated XP bar.
 * ShowIfRequired fetches the last match reward and the level table, turns the initial and final XP
 * into levels, and returns false when there is no reward or no level change. Otherwise it shows
 * the alert without waiting and starts StartSliderXp. That coroutine fills the bar once per level
 * and keeps the overlay close button disabled until it ends. While the popup is enabled, the
 * improve button opens the upgrade page, and a counter shows the available upgrade points.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Coffee.UIEffects;
using ElteVan.Mimicry.UI.Routing;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.User.PlayFab;
using ElteVan.Mimicry.User.PlayFab.Data;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Async;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus.Popups
{
    public class LevelUpAlert : SceneSingleton<LevelUpAlert>
    {
        [SerializeField]
        private Router router;

        [SerializeField]
        private TMP_Text currentLevel;

        [SerializeField]
        private TMP_Text nextLevelXp;

        [SerializeField]
        private Slider sliderXp;

        [SerializeField]
        private ParticleSystem sliderEffect;

        [SerializeField]
        private TMP_Text sliderXpValue;

        [SerializeField]
        private Button overlayCloseButton;

        [SerializeField]
        private Animator contentAnimator;

        [SerializeField]
        private UIShiny sliderUIShiny;

        [SerializeField]
        private TMP_Text currentPoints;

        [SerializeField]
        private Button improveButton;

        [SerializeField]
        private AudioSource openWindowAudioSource;

        [SerializeField]
        private AudioSource loopSliderAudioSource;

        [SerializeField]
        private AudioSource newLevelAudioSource;

        private Alert alert;

        private readonly Subscriptions subscriptions = new Subscriptions();

        /// <summary>
        /// Stored by ShowIfRequired and read by the coroutine, so the coroutine depends on that
        /// call having run first.
        /// </summary>
        private LastMatchReward lastReward;

        /// <summary>
        /// Each entry pairs a level with the jeton XP threshold that reaches it.
        /// </summary>
        private List<CharacterLevelInfo> levels;

        private int startLevel;

        private int finalLevel;

        public override void OnEnable()
        {
            base.OnEnable();
            this.subscriptions
                .Add(this.improveButton.onClick.Subscribe(this.ImproveButtonClick))
                .Add(UserService.AvailableUpgradePoints.Subscribe(this.UpdatePointCounter, true));
        }

        private void ImproveButtonClick()
        {
            this.router.Push("/upgrade");
            this.alert.Hide();
        }

        private void UpdatePointCounter(int upgradePoints)
        {
            this.currentPoints.text = upgradePoints.ToString();
        }

        public async Task<bool> ShowIfRequired()
        {
            this.lastReward = await PlayFabFunctions.GetLastMatchReward();

            if (this.lastReward == null)
                return false;

            this.levels = await UserService.Levels.GetValue();

            this.startLevel = this.GetLevelByXp(this.lastReward.initial.xp);
            this.finalLevel = this.GetLevelByXp(this.lastReward.final.xp);

            if (this.startLevel == this.finalLevel)
                return false;

            // Locked until the bar animation ends, so the alert cannot be closed during it.
            this.overlayCloseButton.interactable = false;

            this.alert = this.GetComponent<Alert>();
            // Not awaited, so the method can return true while the alert is still open.
            this.alert.Show().DontWait();

            this.openWindowAudioSource.Play();
            this.StartCoroutine(this.StartSliderXp());

            return true;
        }

        private IEnumerator StartSliderXp()
        {
            this.sliderUIShiny.enabled = true;
            this.loopSliderAudioSource.Play();

            // Each pass animates one level. Intermediate levels fill from 0 to their full span in
            // 2.2 seconds. The first and last levels fill only part of the span, and their time is
            // scaled to match.
            for (int i = this.startLevel; i <= this.finalLevel; i++)
            {
                this.currentLevel.text = i.ToString();

                float counter = 0;
                float duration = 2.2f;
                int startXp = 0;
                int total = this.GetXpToNextLevel(i);
                int finalXp = total;

                // A span of zero means no higher level exists in the table, so the animation stops
                // there.
                if (total == 0)
                    break;

                // Example with thresholds of 0, 100 and 250 for levels 1 to 3, initial XP 60 and
                // final XP 180: startLevel is 1 and finalLevel is 2. For level 1, total is 100,
                // startXp is 60, and the duration is 2.2*40/100, or 0.88 seconds.
                if (i == this.startLevel)
                {
                    int xpUpChance = this.GetXpByLevel(this.startLevel);
                    startXp = this.lastReward.initial.xp - xpUpChance;
                    duration = duration * (total - startXp) / (float)total;
                }
                else if (i == this.finalLevel)
                {
                    int xpUpChance = this.GetXpByLevel(this.finalLevel);
                    finalXp = this.lastReward.final.xp - xpUpChance;
                    duration = duration * finalXp / (float)total;
                }

                this.sliderXp.maxValue = total;
                this.nextLevelXp.text = total.ToString();
                this.sliderXp.value = startXp;

                this.sliderEffect.Play();

                // Advances one frame per yield. The value is set to exactly finalXp afterwards
                // because the last frame can stop short of it.
                while (counter < duration)
                {
                    counter += Time.deltaTime;
                    this.sliderXp.value = Mathf.Lerp(startXp, finalXp, counter / duration);
                    this.sliderXpValue.text = ((int)this.sliderXp.value).ToString(CultureInfo.InvariantCulture);

                    yield return null;
                }

                this.sliderXp.value = finalXp;

                // The level-up trigger and sound play on every level crossed, but not after the
                // final level.
                if (i < this.finalLevel)
                {
                    this.contentAnimator.SetTrigger("LevelUp");
                    this.newLevelAudioSource.Play();
                    yield return new WaitForSeconds(0.3f);
                }

                this.sliderEffect.Stop();
            }

            this.sliderUIShiny.enabled = false;
            this.loopSliderAudioSource.Stop();

            // After a pause the points panel is shown, and only then can the alert be closed.
            yield return new WaitForSeconds(1.5f);
            this.contentAnimator.SetTrigger("ShowPoints");
            yield return new WaitForSeconds(0.5f);

            this.overlayCloseButton.interactable = true;
        }

        private int GetLevelByXp(int xp)
        {
            // Returns the level of the last entry whose threshold is at most xp, so it relies on
            // the table being in ascending order. When no entry qualifies, it falls back to level
            // 1.
            return this.levels.LastOrDefault(x => x.jeton <= xp)?.level ?? 1;
        }

        private int GetXpByLevel(int level)
        {
            // Returns the threshold of the last entry at or below the given level, so a level past
            // the end of the table gets the top entry's threshold.
            return this.levels.Last(x => x.level <= level).jeton;
        }

        /// <summary>
        /// Returns the threshold of currentLvl+1 minus that of currentLvl. Both are capped at the
        /// top entry, so this gives 0 at the highest level.
        /// </summary>
        private int GetXpToNextLevel(int currentLvl)
        {
            int nextLevelXp = this.GetXpByLevel(currentLvl);
            int currentLevelXp = this.GetXpByLevel(currentLvl + 1);
            return currentLevelXp - nextLevelXp;
        }

        public override void OnDisable()
        {
            base.OnDisable();
            this.subscriptions.UnsubscribeAll();
        }
    }
}
