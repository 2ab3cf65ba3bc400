/*
 * Drives the upgrade screen. It switches between a human and a monster skill panel, and shows
 * either the available upgrade points or the level that grants the next ones. Upgrade requests
 * from the panels are relayed to its UpgradeSkill handler. A loading indicator is shown on enable
 * and hidden after the first point counter update. Enable and disable each dispatch an
 * UpgradeMenuEnabled event with the matching flag.
 */
using ElteVan.Mimicry.Character;
using ElteVan.Mimicry.UI.Events;
using ElteVan.Mimicry.UI.Routing;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Extensions;
using System;
using UnityEngine;
using UnityEngine.UI;
using ElteVan.Mimicry.Shop;
using ElteVan.Mimicry.User;

namespace ElteVan.Mimicry.UI.Menus.Upgrade
{
    public partial class UpgradeMenu : BaseMenu
    {
        [SerializeField] private Button backButton;
        [SerializeField] private UpgradeSkillsPanel[] skillsPanels;
        [SerializeField] private TMPro.TMP_Text pointCounter;
        [SerializeField] private TMPro.TMP_Text nextPointsCaptionText;
        [SerializeField] private TMPro.TMP_Text nextPointsLevelText;
        [SerializeField] private Button humanButton;
        [SerializeField] private Button monsterButton;
        [SerializeField] private Sprite defaultBackground;
        [SerializeField] private Sprite selectedBackground;
        /// <summary>
        /// Taken from the tab buttons in Awake so the selected tab's background can be swapped
        /// without repeated lookups.
        /// </summary>
        private Image humanButtonImage;
        private Image monsterButtonImage;

        /// <summary>
        /// Set on enable so that only the first counter update after it hides the loading
        /// indicator.
        /// </summary>
        private bool needHideLoading;

        protected override void Awake()
        {
            base.Awake();
            humanButtonImage = humanButton.GetComponent<Image>();
            monsterButtonImage = monsterButton.GetComponent<Image>();
        }

        private void OnEnable()
        {
            LoadingIndicator.Show();
            needHideLoading = true;
            foreach (var skillsPanel in skillsPanels)
            {
                // Panel upgrade events are added here and removed in OnDisable, so enabling the
                // menu again does not stack handlers.
                skillsPanel.onUpgradeSkill += UpgradeSkill;
            }
            
            // Each time the menu opens it starts on panel index 0, which the human button selects;
            // index 1 is what the monster button selects.
            ShowSkillsPanel(0);
            subscriptions
                .Add(backButton.onClick.Subscribe(router.Back))
                .Add(SceneSingleton<EscHandler>.Instance.Subscribe(router.Back))
                .Add(humanButton.onClick.Subscribe(() => ShowSkillsPanel(0)))
                .Add(monsterButton.onClick.Subscribe(() => ShowSkillsPanel(1)))
                .Add(UserService.AvailableUpgradePoints.Subscribe(UpdatePointCounter, true)); 
            
            EventBus.Dispatch(new UpgradeMenuEnabled(true));
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            foreach (var skillsPanel in skillsPanels)
            {
                skillsPanel.onUpgradeSkill -= UpgradeSkill;
            }
            EventBus.Dispatch(new UpgradeMenuEnabled(false));
        }

        private void ShowSkillsPanel(int index)
        {
            foreach (var panel in skillsPanels)
            {
                panel.Hide();
            }

            skillsPanels[index].Show();
            humanButtonImage.sprite = index == 0 ? selectedBackground : defaultBackground;
            monsterButtonImage.sprite = index == 1 ? selectedBackground : defaultBackground;
        }

        /// <summary>
        /// A negative value switches from the point counter to the caption, plus the level fetched
        /// from NextUpgradePointsLevel.
        /// </summary>
        private async void UpdatePointCounter(int upgradePoints)
        {
            if (upgradePoints >= 0)
            {
                pointCounter.text = upgradePoints.ToString();
                pointCounter.gameObject.SetActive(true);
                nextPointsCaptionText.gameObject.SetActive(false);
                nextPointsLevelText.gameObject.SetActive(false);
            }
            else
            {
                pointCounter.gameObject.SetActive(false);
                nextPointsCaptionText.gameObject.SetActive(true);
                // The level text is filled and shown only after this await finishes, and on the
                // first update the loading indicator stays up until then.
                var nextLevel = await UserService.NextUpgradePointsLevel.GetValue();
                nextPointsLevelText.text = nextLevel.ToString();
                nextPointsLevelText.gameObject.SetActive(true);
            }

            if (needHideLoading)
            {
                LoadingIndicator.Hide();
                needHideLoading = false;
            }
        }
    }
}
