/*
 * Shows the end-of-chest summary of every reward received. ShowAllRewards activates the view,
 * clears cells left from a previous chest and merges entries that share a type and id. It then
 * spawns one ChestFinalCell per merged entry under the content transform. Names and icons come
 * from SkinManager for skins and from RewardsManager for every other type, both fetched as scene
 * singletons. Hide only deactivates the object, so its cells stay until the next ShowAllRewards
 * call.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using ElteVan.Mimicry.Shop;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Character.Skins;

using SeasonReward = ElteVan.Mimicry.Seasons.Rewards.SeasonReward;
using RewardInfo = ElteVan.Mimicry.Seasons.Rewards.RewardInfo;
using RewardType = ElteVan.Mimicry.Seasons.Rewards.RewardType;
using RewardsManager = ElteVan.Mimicry.Seasons.Rewards.RewardsManager;
#nullable enable

namespace ElteVan.Mimicry.UI.Menus.Seasons.Chests.OpenedMenu
{
#pragma warning disable IDE1006 // Naming Styles
    public class ChestFinalView : MonoBehaviour
    {
        [SerializeField] private ChestFinalCell cellPrefab = default!;
        [SerializeField] private Transform content = default!;

        private RewardsManager RewardsManager => SceneSingleton<RewardsManager>.Instance;
        private SkinManager SkinManager => SceneSingleton<SkinManager>.Instance;

        public void ShowAllRewards(SeasonReward[] rewards)
        {
            gameObject.SetActive(true);

            // Destroy is deferred to the end of the frame, so the old cells still exist while the
            // new ones are added. includeInactive also catches hidden leftovers.
            foreach (ChestFinalCell obj in content.GetComponentsInChildren<ChestFinalCell>(includeInactive: true))
            {
                Destroy(obj.gameObject);
            }

            // Merged entries keep the order in which they first appear. For example, coins 10,
            // gems 2, coins 5 becomes coins 15, gems 2.
            var rewardList = new List<SeasonReward>();

            foreach (SeasonReward reward in rewards)
            {
                // SingleOrDefault never meets two matches here, because a match is merged instead
                // of added. The list therefore holds at most one entry per type and id.
                SeasonReward sameReward = rewardList.SingleOrDefault(x => x.type == reward.type && x.id == reward.id);
                if (sameReward != null)
                {
                    sameReward.amount += reward.amount;
                }
                else
                {
                    rewardList.Add(reward);
                }
            }

            foreach (SeasonReward reward in rewardList)
            {
                string name;
                Sprite icon;

                // Skins are resolved through SkinManager's shop data, not through RewardsManager.
                if (reward.type == RewardType.Skin)
                {
                    ShopItemInfo skinInfo = SkinManager.GetSkinInfo(reward.id);
                    name = skinInfo.ShopNameTerm;
                    icon = skinInfo.shopIcon;
                }
                else
                {
                    RewardInfo rewardInfo = RewardsManager.GetRewardInfo(reward.type, reward.id);
                    name = rewardInfo.NameTerm;
                    icon = rewardInfo.icon;
                }

                Instantiate(cellPrefab, content).SetReward(name, icon, reward.amount);
            }        
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
#pragma warning restore IDE1006 // Naming Styles
}
