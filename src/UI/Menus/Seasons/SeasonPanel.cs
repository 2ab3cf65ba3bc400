/*
 * Keeps a season progress strip up to date, showing the title, current and next level numbers, an
 * XP bar within the current level, and a premium button that only users without premium see. It
 * recomputes everything from the season cursor, season XP and premium status whenever any of the
 * three changes. When there is no active season, it hides its own game object. Its buttons
 * navigate to the battle pass and premium routes.
 */
using System;
using System.Linq;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.UI.Routing;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus.Seasons
{
    public class SeasonPanel : MonoBehaviour
    {
        private readonly Subscriptions subscriptions = new Subscriptions();

        [SerializeField] private Router router;
        [SerializeField] private Button seasonButton;
        [SerializeField] private TMP_Text titleText;
        [SerializeField] private TMP_Text currentLevel;
        [SerializeField] private TMP_Text nextLevel;
        [SerializeField] private Slider seasonSlider;
        [SerializeField] private TMP_Text sliderText;
        [SerializeField] private Button premiumButton;

        private Utility.Localization.LocalizedStrings Strings => Singleton<GameManager>.Instance.LocalizedStrings;

        private void OnEnable()
        {
            // All three data handlers use invoke: true, so UpdatePanel runs three times on enable.
            // Each run reads every value fresh, so the order of runs does not matter.
            subscriptions.Add(seasonButton.onClick.Subscribe(() => router.Push("/battle-pass")))
                .Add(premiumButton.onClick.Subscribe(() => router.Push("/premium", Router.GetOptionsArguments(NavigationOptions.NoFade))))
                .Add(UserService.SeasonCursor.Subscribe(UpdatePanel, invoke: true))
                .Add(UserService.XpSeason.Subscribe(UpdatePanel, invoke: true))
                .Add(UserService.HasPremium.Subscribe(UpdatePanel, invoke: true));
        }

        private void OnDisable()
        {
            // Hiding the object when there is no season also triggers this, which drops the
            // subscriptions.
            subscriptions.UnsubscribeAll();
        }

        private async void UpdatePanel()
        {
            var seasonCursor = await UserService.SeasonCursor.GetValue();

            if (seasonCursor.season != null)
            {
                var xp = await UserService.XpSeason.GetValue();
                var hasPremium = await UserService.HasPremium.GetValue();
                var rewards = seasonCursor.season.rewards.xp;
                // rewards holds the XP thresholds per level, and currentIndex is the last one
                // reached, or -1 if none.
                var currentIndex = rewards.ToList().FindLastIndex(x => x <= xp);
                var totalRewards = rewards.Length;
                int currentLevelIndex;
                int nextLevelIndex;

                // Once the last threshold is reached, the level numbers stop advancing. With
                // thresholds [100, 250, 500] and 600 XP, the levels show 2 and 3 and the bar is
                // full.
                if (currentIndex + 1 == totalRewards)
                {
                    currentLevelIndex = totalRewards - 1;
                    nextLevelIndex = totalRewards;
                }
                else
                {
                    // With thresholds [100, 250, 500] and 300 XP, currentIndex is 1, so the levels
                    // show 2 and 3. With 50 XP, currentIndex is -1, so they show 0 and 1.
                    currentLevelIndex = currentIndex + 1;
                    nextLevelIndex = currentIndex + 2;
                }

                titleText.text = string.Format(Strings.seasonFormat, seasonCursor.number);
                currentLevel.text = $"{currentLevelIndex}";
                nextLevel.text = $"{nextLevelIndex}";

                seasonSlider.minValue = 0;
                // The bar spans from the current level's threshold to the next one. With 300 XP in
                // the example, that gives max 500 - 250 = 250 and value 50, shown as "50/250".
                // Level 0 counts from zero.
                seasonSlider.maxValue = rewards[nextLevelIndex - 1] - (currentLevelIndex > 0 ? rewards[currentLevelIndex - 1] : 0);
                seasonSlider.value = xp < rewards[nextLevelIndex - 1] ? xp - (currentLevelIndex > 0 ? rewards[currentLevelIndex - 1] : 0) : seasonSlider.maxValue;

                sliderText.text = $"{seasonSlider.value}/{seasonSlider.maxValue}";
                premiumButton.gameObject.SetActive(!hasPremium);
            }
            else
            {
                // Disabling its own object stops this panel's Update and subscriptions until it is
                // enabled again.
                gameObject.SetActive(false);
            }
        }
    }
}
