/*
 * Displays one monster type as a selectable cell with a coming-soon state, an active state and a
 * selected highlight. The owning menu calls SetRouter, SetSelected and either SetActive or
 * SetSoon. A confirm click on a locked cell routes to the monster shop tab; on an unlocked cell it
 * raises onSelected with the cell's type. isLocked and isSelected are stored so that each setter
 * can redraw the parts the other one controls.
 */
using System;
using ElteVan.Mimicry.Character.Monsters;
using ElteVan.Mimicry.Shop;
using ElteVan.Mimicry.UI.Menus.Components;
using ElteVan.Mimicry.UI.Routing;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus.Monster {
  public class MonsterTypeCell : MonoBehaviour {
    private readonly Subscriptions subscriptions = new Subscriptions();

    [SerializeField]
    private MonsterType type;

    [SerializeField]
    private ShopItemInfo itemInfo;

    [SerializeField]
    private Image backImage;

    [SerializeField]
    private Sprite backSprite;

    [SerializeField]
    private Sprite backSelectedSprite;

    [SerializeField]
    private Image monsterImage;

    [SerializeField]
    private Sprite monsterIcon;

    [SerializeField]
    private Sprite monsterIconSoon;

    [SerializeField]
    private GameObject textSoon;

    [SerializeField]
    private Button confirmButton;

    [SerializeField]
    private Button buyButton;

    public MonsterType Type =>
      type;

    public ShopItemInfo ItemInfo =>
      itemInfo;

    /// <summary>
    /// Starts with an empty handler, so invoking it needs no null check.
    /// </summary>
    public event Action<MonsterType> onSelected = _ => { };

    private Router router;

    private bool isLocked;
    private bool isSelected;

    private void OnEnable() {
      // The confirm button may be unassigned; Unity's object bool check skips subscribing in that
      // case.
      if (confirmButton) {
        subscriptions.Add(confirmButton.onClick.Subscribe(OnConfirmClick));
      }
    }

    private void OnDisable() {
      subscriptions.UnsubscribeAll();
    }

    private void OnConfirmClick() {
      if (isLocked) {
        // Locked cells route to the shop instead of selecting, so onSelected is raised only for
        // unlocked types.
        router.Clear($"/character/monster/shop#{ShopTab.TabMonster}");
        return;
      }

      onSelected(type);
    }

    public void SetRouter(Router router) {
      this.router = router;
    }

    public void SetSoon() {
      monsterImage.sprite = monsterIconSoon;
      textSoon.SetActive(true);

      if (confirmButton) {
        confirmButton.gameObject.SetActive(false);
      }
    }

    public void SetActive(bool isLocked) {
      this.isLocked = isLocked;

      monsterImage.sprite = monsterIcon;
      textSoon.SetActive(false);
      confirmButton.gameObject.SetActive(true);

      // Reapplies the stored selection so the buy button reflects the new lock state.
      SetSelected(isSelected);
    }

    public void SetSelected(bool isSelected) {
      this.isSelected = isSelected;
      backImage.sprite = isSelected ? backSelectedSprite : backSprite;
      // Buy button visibility follows the stored lock flag, not the selection argument.
      buyButton.gameObject.SetActive(isLocked);
    }
  }
}
