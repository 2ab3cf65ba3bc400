/*
 * Hands out a fixed set of flag cells in array order and activates each one as it is taken.
 * FreeCells hides all of them and restarts from the first.
 */
using UnityEngine;

namespace ElteVan.Mimicry.UI.Menus.Components {
  public class FlagRow : MonoBehaviour {
    [SerializeField]
    private FlagCell[] cells;

    /// <summary>
    /// Number of cells handed out; every cell below this index is active.
    /// </summary>
    private int usedCount;

    public bool TryGetFreeCell(out FlagCell cell) {
      if (usedCount < cells.Length) {
        cell = cells[usedCount];
        cell.gameObject.SetActive(true);
        usedCount++;
        return true;
      }

      // Once all cells are in use, returns false with a null cell until FreeCells is called.
      cell = null;
      return false;
    }

    public void FreeCells() {
      foreach (var cell in cells) {
        cell.gameObject.SetActive(false);
      }

      usedCount = 0;
    }
  }
}
