/*
 * Shows the upgraded skill's name and then hides itself after timeout seconds; the returned task
 * completes once it hides.
 */
using System;
using System.Threading.Tasks;
using ElteVan.Mimicry.Utility;
using TMPro;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Menus.Popups {
  public class UpgradeNotification : SceneSingleton<UpgradeNotification> {
    [SerializeField]
    private TMP_Text skillName;

    [SerializeField]
    private float timeout = 2f;

    public async Task Show(string skill) {
      skillName.text = skill;

      gameObject.SetActive(true);
      await Task.Delay(TimeSpan.FromSeconds(timeout));

      // Skips hiding if the object was destroyed during the delay, since Unity's bool check is
      // false for destroyed objects.
      if (this) {
        gameObject.SetActive(false);
      }
    }
  }
}
