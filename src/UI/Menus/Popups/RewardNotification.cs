/*
 * Shows a reward as a series of short popups, one per part: a granted item, then gold, silver and
 * xp. Each part is skipped when it is absent or zero. Each popup sets the amount and sprite,
 * activates the object, waits for the timeout and then deactivates the object. The parts are
 * awaited in turn, so they never overlap.
 */
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.User.PlayFab.Data;
using ElteVan.Mimicry.UI.Menus.Components;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Extensions;
using System;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus.Popups
{
  public class RewardNotification : SceneSingleton<RewardNotification>
  {
    [SerializeField] private TMPro.TMP_Text rewardText;
    [SerializeField] private Image rewardImage;
    [SerializeField] private float timeout = 2f;

    private Sprites Sprites => GameManager.Instance.Sprites;

    public async Task Show(PlayerReward reward)
    {
      if (reward != null)
      {
        if (!string.IsNullOrEmpty(reward.itemId))
        {
          var gameItems = await UserService.GameItems.GetValue();
          // The item is matched by name in the game item list. An unknown id is logged, and the
          // currency parts of the reward are still shown.
          var rewardGameItem = gameItems.FirstOrDefault(item => item.info.name == reward.itemId);
          if (rewardGameItem != null)
          {
            await Show("1", rewardGameItem.info.shopIcon);
          }
          else
          {
            logger.Error("Can't find rewarded item with id", reward.itemId);
          }
        }

        if (reward.gold != 0)
        {
          await Show(reward.gold.ToString(), Sprites.gold);
        }

        if (reward.silver != 0)
        {
          await Show(reward.silver.ToString(), Sprites.silver);
        }

        if (reward.xp != 0)
        {
          await Show(reward.xp.ToString(), Sprites.xp);
        }
      }
    }

    public async Task Show(string rewardAmount, Sprite rewardSprite)
    {
      rewardText.text = rewardAmount;
      rewardImage.sprite = rewardSprite;

      gameObject.SetActive(true);

      await Task.Delay(TimeSpan.FromSeconds(timeout));
      // The component may have been destroyed during the delay; Unity's null check skips
      // deactivating a destroyed object.
      if (this)
      {
        gameObject.SetActive(false);
      }
    }
  }
}
