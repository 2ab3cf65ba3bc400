/*
 * Fills the skill cells of one character type from three sources: the player's upgraded skills,
 * the type's upgrade info and the per-level cost table. It forwards each cell's buy request with
 * the type prepended. Cells are reset and hooked up on enable, then refreshed whenever the
 * upgraded skills value changes. A loading indicator covers each refresh.
 */
using System;
using System.Linq;
using ElteVan.Mimicry.Character;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Shop;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.User.PlayFab.Data;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using PlayFab;
using PlayFab.ClientModels;
using ExecuteFunctionResult = PlayFab.CloudScriptModels.ExecuteFunctionResult;
using JsonUtility = UnityEngine.JsonUtility;
using ScriptExecutionError = PlayFab.CloudScriptModels.ScriptExecutionError;

namespace ElteVan.Mimicry.UI.Menus.Upgrade
{
    public class UpgradeSkillsPanel : UnityEngine.MonoBehaviour
    {
        [UnityEngine.SerializeField] private CharacterType type;
        [UnityEngine.SerializeField] private CurrencyInfo silverCoin;
        [UnityEngine.SerializeField] private CurrencyInfo goldCoin;
        [UnityEngine.SerializeField] private UpgradeSkillCell[] cells;
        
        public event Action<CharacterType, string, string, string, CurrencyInfo> onUpgradeSkill = (_, _, _, _, _) => { };

        private readonly Subscriptions subscriptions = new Subscriptions();
        private LoadingIndicator LoadingIndicator => SceneSingleton<LoadingIndicator>.Instance;
        
        private void OnEnable()
        {
            foreach (var cell in cells)
            {
                cell.Clear();
                cell.onUpgradeSkill += CellOnUpgradeSkill;
            }
            
            subscriptions.Add(
                UserService.UpgradedSkills.Subscribe(UpdateSkills, true)
            );
        }

        private void OnDisable()
        {
            foreach (var cell in cells)
            {
                cell.onUpgradeSkill -= CellOnUpgradeSkill;
            }
            subscriptions.UnsubscribeAll();
        }

        private void CellOnUpgradeSkill(string skillId, string skillName, string price, CurrencyInfo coinInfo)
        {
            onUpgradeSkill(type, skillId, skillName, price, coinInfo);
        }

        /// <summary>
        /// A skill with no record starts at level 1, with a dash for the current bonus. For
        /// example, level 3 with displayValue 5 and units "%" shows "+15 %" now, "+20 %" next, and
        /// progress 3.
        /// </summary>
        private async void UpdateSkills(User.UpgradingSkills.PlayerSkills upgradingSkills)
        {
            try
            {
                LoadingIndicator.Show();

                // A null skills object is treated as having no upgraded skills, which leaves every
                // cell at level 1.
                var skills = Array.Empty<User.UpgradingSkills.PlayerSkill>();
                if (upgradingSkills is not null)
                {
                    skills = type == CharacterType.Human ? upgradingSkills.human : upgradingSkills.monster;
                }

                var upgradeInfo = type == CharacterType.Human ? await UserService.HumanUpgradeInfo.GetValue() : await UserService.MonsterUpgradeInfo.GetValue();
                var levelCosts = await UserService.UpgradeCost.GetValue();
                // A skill at level 15 is complete: its next level, 16, exceeds this cap, so the
                // slider is filled, the next bonus shows a dash and the buy button is removed.
                const int maxSkillLevel = 15;
                
                foreach (var cell in cells)
                {
                    // Single throws unless exactly one info entry matches the cell's id and
                    // exactly one cost row matches the level. SingleOrDefault throws on duplicate
                    // skill records. In either case the finally block still hides the indicator.
                    var skill = skills.SingleOrDefault(x => x.name == cell.SkillId);
                    var skillInfo = upgradeInfo.Single(x => x.name == cell.SkillId);
                    
                    var nextSkillLevel = 1;
                    var currentDisplayValue = "-";
                    
                    if (skill is not null)
                    {
                        nextSkillLevel = skill.level + 1;
                        currentDisplayValue = $"+{skillInfo.displayValue * skill.level} {skillInfo.displayUnits}";
                    }

                    if (nextSkillLevel > maxSkillLevel)
                    {
                        cell.Progress = maxSkillLevel;
                        cell.CurrentLevel = currentDisplayValue;
                        
                        cell.NextLevel = "-";
                        cell.RemoveBuyButton();
                    }
                    else
                    {
                        // The silver column of the cost row is used first. Once the next level
                        // passes the skill's silverLevels, as with level 6 and silverLevels 5, the
                        // gold column and gold coin are used instead.
                        var goldPrice = levelCosts.Single(x => x.level == nextSkillLevel).silver;
                        var coinInfo = silverCoin;
                        if (skillInfo.silverLevels < nextSkillLevel)
                        {
                            goldPrice = levelCosts.Single(x => x.level == nextSkillLevel).gold;
                            coinInfo = goldCoin;
                        }

                        cell.Price = goldPrice;
                        cell.CoinInfo = coinInfo;
                        cell.CurrentLevel = currentDisplayValue;
                        cell.NextLevel = $"+{skillInfo.displayValue * nextSkillLevel} {skillInfo.displayUnits}";
                        // Progress equals the number of levels already bought.
                        cell.Progress = nextSkillLevel - 1;
                    }
                }
            }
            finally
            {
                // Paired with the Show at the start, so every refresh that shows the indicator
                // also hides it.
                LoadingIndicator.Hide();
            }
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
