/*
 * Asks the user to confirm a skill upgrade by showing the skill name, coin cost and coin icon, and
 * returns the Confirmation's boolean result. Confirm fills these fields and returns
 * Confirmation.Confirm's task. The close and confirm buttons end the prompt by hiding with false
 * or true respectively.
 */
using System.Threading.Tasks;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus.Popups {
  [RequireComponent(typeof(Confirmation))]
  public class UpgradeConfirmation : SceneSingleton<UpgradeConfirmation> {
    private readonly Subscriptions subscriptions = new Subscriptions();

    [SerializeField]
    private TMP_Text skillName;

    [SerializeField]
    private TMP_Text coinsCount;

    [SerializeField]
    private Image coinImage;

    [SerializeField]
    private Button confirmButton;

    [SerializeField]
    private Button closeButton;

    private Confirmation confirmation;

    public override void OnEnable() {
      base.OnEnable();

      subscriptions.Add(closeButton.onClick.Subscribe(() => confirmation.Hide(false)))
        .Add(confirmButton.onClick.Subscribe(() => confirmation.Hide(true)));
    }

    public override void OnDisable() {
      base.OnDisable();
      subscriptions.UnsubscribeAll();
    }

    public Task<bool> Confirm(string skill, string coins, Sprite coinSprite) {
      // The button handlers use this field, so Confirm must run before either button is clicked.
      if (!confirmation) {
        confirmation = GetComponent<Confirmation>();
      }

      skillName.text = skill;
      coinsCount.text = coins;
      coinImage.sprite = coinSprite;
      return confirmation.Confirm();
    }
  }
}
