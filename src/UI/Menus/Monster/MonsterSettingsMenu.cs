/*
 * Lets the user pick a monster skin from a set of cells and saves the choice on leaving. Selecting
 * a cell changes SkinManager's current skin locally at once, and the game item stream decides
 * which cells are locked or marked as coming soon. On back, the choice is sent to UserService only
 * if it differs from the saved skin and is either Strong or owned. Otherwise the local skin
 * reverts to the saved one.
 */
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using ElteVan.Mimicry.Character.Skins;
using ElteVan.Mimicry.UI.Routing;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine.UI;
using System.Linq;
using ElteVan.Mimicry.Character.Monsters;

namespace ElteVan.Mimicry.UI.Menus.Monster {
  public class MonsterSettingsMenu : BaseMenu {
    [SerializeField]
    private MonsterTypeCell[] cells;

    [SerializeField]
    private Button backButton;

    private SkinManager SkinManager =>
      SkinManager.Instance;

    private void OnEnable() {
      foreach (var cell in cells) {
        cell.SetRouter(router);
        cell.SetSelected(cell.Type == SkinManager.CurrentMonsterSkin);
        // Handlers are added on each enable and removed in OnDisable, which keeps exactly one per
        // cell.
        cell.onSelected += OnCellSelected;
      }

      subscriptions.Add(backButton.onClick.Subscribe(OnBackClicked))
        .Add(EscHandler.Instance.Subscribe(OnBackClicked))
        .Add(UserService.GameItems.Subscribe(UpdateCells, true));
    }

    private void UpdateCells(GameItem[] allItems) {
      foreach (var cell in cells) {
        // Strong is shown unlocked without an ownership check, matching OnBackClicked, which also
        // saves it without one.
        if (cell.Type == MonsterType.Strong) {
          cell.SetActive(false);
          continue;
        }

        // A cell with no item info assigned is shown as coming soon instead of active.
        if (!cell.ItemInfo) {
          cell.SetSoon();
          continue;
        }

        // The cell is locked unless some game item has this cell's info and a non-null inventory
        // item.
        var isLocked = !allItems.Any(x =>
          x.info == cell.ItemInfo &&
          x.inventoryItem != null);

        cell.SetActive(isLocked);
      }
    }

    private void OnCellSelected(MonsterType type) {
      SkinManager.CurrentMonsterSkin = type;

      foreach (var cell in cells) {
        cell.SetSelected(cell.Type == SkinManager.CurrentMonsterSkin);
      }
    }

    private async Task OnBackClicked() {
      LoadingIndicator.Show();

      try {
        var remoteMonster = await UserService.CurrentMonsterSkin.GetValue();
        var allItems = await UserService.GameItems.GetValue();

        if (remoteMonster != SkinManager.CurrentMonsterSkin) {
          // Single throws if no cell, or more than one cell, has the current type.
          var cell = cells.Single(x => x.Type == SkinManager.CurrentMonsterSkin);

          if (SkinManager.CurrentMonsterSkin == MonsterType.Strong ||
              allItems.Any(x =>
                x.info == cell.ItemInfo &&
                x.inventoryItem != null)) {
            await UserService.SetCurrentMonster(SkinManager.CurrentMonsterSkin);
          } else {
            // An unowned pick is discarded by restoring the saved skin, so leaving never keeps an
            // unowned skin selected.
            SkinManager.CurrentMonsterSkin = remoteMonster;
          }
        }
      } finally {
        // Runs even if a fetch or the save throws. In that case the exception propagates and
        // router.Back is skipped.
        LoadingIndicator.Hide();
      }

      router.Back();
    }

    protected override void OnDisable() {
      base.OnDisable();

      foreach (var cell in cells) {
        cell.onSelected -= OnCellSelected;
      }
    }
  }
}
