/*
 * Pages through rules grouped by section. The default or deathmatch list is chosen from a "mode"
 * navigation argument, and mobile-only rules are dropped on Standalone. Rules are grouped by
 * section value into a jagged array, and sectionIndex with ruleIndex point at the page that
 * ShowCurrentRule displays. Next and previous cross section boundaries, and moving past the last
 * page swaps in a completed panel whose button replaces the route with /character. When the router
 * has no history to go back to, disabling the menu dispatches a first_rules_end event.
 */
using System.Collections.Generic;
using System.Linq;
using ElteVan.Mimicry.Analytics.Events;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.UI.Routing;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus
{
    public class RulesMenu : BaseMenu, IArgumentsProvider
    {
        [SerializeField] private Button backButton;
        [SerializeField] private GameObject contentPanel;
        [SerializeField] private TMPro.TMP_Text sectionText;
        [SerializeField] private Image contentImage;
        [SerializeField] private TMPro.TMP_Text contentText;
        [SerializeField] private TMPro.TMP_Text pageText;
        [SerializeField] private Button prevButton;
        [SerializeField] private Button nextButton;
        [SerializeField] private GameObject completedPanel;
        [SerializeField] private Button completedButton;
        [SerializeField] private RuleInfo[] rules;
        [SerializeField] private RuleInfo[] rulesDeathmatch;

        private RuleInfo[] currentRules;

        private RuleInfo[][] sections;
        private int sectionIndex;
        private int ruleIndex;

        /// <summary>
        /// A missing "mode" argument falls back to GameMode.Default.
        /// </summary>
        private GameMode Mode => Arguments.TryCastValue("mode", out GameMode mode) ? mode : GameMode.Default;

        public Dictionary<string, object> Arguments { get; set; }

        private void OnEnable()
        {
            // Any mode other than Default uses rulesDeathmatch.
            currentRules = Mode == GameMode.Default ? rules : rulesDeathmatch;
            
            if (GameManager.Instance.Platform == Utility.Platform.Standalone)
            {
                currentRules = currentRules.Where(x => !x.onlyMobile).ToArray();
            }

            // Groups keep the order in which each section first appears, and rules keep their
            // order within a group. Which sections count as equal depends on the equality of the
            // section type.
            sections = currentRules
                .GroupBy(rule => rule.section)
                .Select(group => group.ToArray())
                .ToArray();
            // Each opening starts at the first rule of the first section.
            sectionIndex = 0;
            ruleIndex = 0;

            contentPanel.SetActive(true);
            completedPanel.SetActive(false);
            // Back is shown only when the router can go back. The same check decides whether Next
            // stays visible on the last page and whether the end event fires.
            backButton.gameObject.SetActive(router.CanBack);

            ShowCurrentRule();

            subscriptions
                .Add(backButton.onClick.Subscribe(OnBackClicked))
                .Add(SceneSingleton<EscHandler>.Instance.Subscribe(OnBackClicked))
                .Add(prevButton.onClick.Subscribe(ShowPrevRule))
                .Add(nextButton.onClick.Subscribe(ShowNextRule))
                .Add(completedButton.onClick.Subscribe(() => { router.Replace("/character"); }));
        }

        private void OnBackClicked()
        {
            if (router.CanBack)
            {
                router.Back();
            }
            else
            {
                logger.Warn("can't go back");
            }
        }

        public static Dictionary<string, object> WithMode(GameMode mode)
        {
            return new Dictionary<string, object>
            {
                { "mode", mode }
            };
        }

        /// <summary>
        /// At the start of a section this steps to the last rule of the previous section, for
        /// example from section 1 rule 0 to section 0 rule 2 when section 0 holds three rules. The
        /// button is hidden on the very first page.
        /// </summary>
        private void ShowPrevRule()
        {
            if (ruleIndex > 0)
            {
                ruleIndex--;
                ShowCurrentRule();
            }
            else
            {
                sectionIndex--;
                ruleIndex = sections[sectionIndex].Length - 1;
                ShowCurrentRule();
            }
        }

        private void ShowNextRule()
        {
            // Inside a section this moves to the next rule, and at a section's end it moves to the
            // next section's first rule. After the last rule of the last section it shows the
            // completed panel instead.
            if (ruleIndex < sections[sectionIndex].Length - 1)
            {
                ruleIndex++;
                ShowCurrentRule();
            }
            else if (sectionIndex < sections.Length - 1)
            {
                sectionIndex++;
                ruleIndex = 0;
                ShowCurrentRule();
            }
            else
            {
                // Only the completed panel stays visible, and its button leads on to /character.
                contentPanel.SetActive(false);
                completedPanel.SetActive(true);
            }
        }

        private void ShowCurrentRule()
        {
            var section = sections[sectionIndex];
            var rule = section[ruleIndex];

            sectionText.text = rule.section;
            contentImage.sprite = rule.GetImage();
            contentText.text = rule.description;
            // Page numbers count within the current section, so the second of three rules reads
            // 2/3.
            pageText.text = $"{ruleIndex + 1}/{section.Length}";
            prevButton.gameObject.SetActive(sectionIndex > 0 || ruleIndex > 0);
            // On the final page Next stays visible only when the router cannot go back, which is
            // the only way to reach the completed panel in that case.
            nextButton.gameObject.SetActive(
                sectionIndex < sections.Length - 1 || ruleIndex < section.Length - 1 || !router.CanBack);
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            // The event fires on every disable without back history, whether or not the completed
            // panel was reached.
            if (!router.CanBack)
            {
                EventBus.Dispatch(new UserEvent("first_rules_end"));
            }
        }
    }
}
