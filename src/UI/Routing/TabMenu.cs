/*
 * Base menu that shows one tab at a time. Awake hides every tab, OnEnable wires the tab buttons
 * and picks a tab, and SelectTab swaps the sprite and content of the old and new tab. The starting
 * tab comes from the "tab" argument that Router sets for a #suffix, else from initialTab, else it
 * is the first tab.
 */
using System.Collections.Generic;
using System.Linq;
using ElteVan.Mimicry.Utility.Extensions;

namespace ElteVan.Mimicry.UI.Routing
{
    public abstract class TabMenu : BaseMenu, IArgumentsProvider
    {
        public Dictionary<string, object> Arguments
        {
            get => arguments;
            // New arguments deselect the current tab, so the next OnEnable chooses a tab again
            // from them.
            set {
                arguments = value;
                if (currentTab != null)
                {
                    ActivateTab(currentTab, false);
                    currentTab = null;
                }
            }
        }

        public Tab[] tabs;
        public Tab initialTab;
        protected Tab currentTab;
        public const string TabKey = "tab";

        private Dictionary<string, object> arguments = new Dictionary<string, object>();

        public static Dictionary<string, object> CreateArguments(string tab)
        {
            return new Dictionary<string, object> { { TabKey, tab } };
        }

        protected override void Awake()
        {
            base.Awake();
            
            foreach (var tab in tabs)
            {
                ActivateTab(tab, false);
            }
        }

        protected virtual void OnEnable()
        {
            subscriptions.Add(tabs.Select(tab => tab.button.onClick.Subscribe(() => SelectTab(tab))));

            if (currentTab == null) 
            {
                // Matches by GameObject name, so arguments from "/shop#skins" select the tab named
                // skins; an unknown name only logs a warning and leaves no tab selected.
                if (arguments.TryCastValue(TabKey, out string tab))
                {
                    SelectTab(tab);
                }
                else if (initialTab != null)
                {
                    SelectTab(initialTab);
                }
                else
                {
                    // tabs.First() throws on an empty array, so a menu needs at least one tab.
                    SelectTab(tabs.First());
                } 
            }
            
        }

        protected void SelectTab(string tabName)
        {
            if (tabs.TryGetFirst(tab => tab.name == tabName, out var foundTab))
            {
                SelectTab(foundTab);
            }
            else
            {
                logger.Warn("Tab", tabName, "was not found");
            }
        }
        
        protected virtual void SelectTab(Tab tab)
        {
            // Reselecting the active tab is ignored, so clicking it again changes nothing.
            if (currentTab == tab) {
                logger.Warn(tab.name, "is already active, selection will be ignored");
                return;
            }

            logger.Log(tab.name);

            if (currentTab != null)
            {
                ActivateTab(currentTab, false);
            }

            currentTab = tab;

            ActivateTab(currentTab, true);
        }

        /// <summary>
        /// The button sprite and the content are always toggled together, so they stay in step.
        /// </summary>
        protected void ActivateTab(Tab tab, bool active)
        {
            ActivateTabButton(tab, active);
            ActivateTabContent(tab, active);
        }

        protected void ActivateTabButton(Tab tab, bool active)
        {
            tab.button.image.sprite = active ? tab.selectedSprite : tab.normalSprite;
        }

        protected void ActivateTabContent(Tab tab, bool active)
        {
            tab.content.SetActive(active);
        }
    }
}
