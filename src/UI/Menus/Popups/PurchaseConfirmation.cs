/*
 * Wraps the sibling Confirmation component: Confirm opens it and returns the player's answer, and
 * Canceled closes it. Both fetch the component on first use, so either may be called first. The
 * public display fields are not written in this class.
 */
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using ElteVan.Mimicry.User;

namespace ElteVan.Mimicry.UI.Menus.Popups
{
  [RequireComponent(typeof(Confirmation))]
  public class PurchaseConfirmation : MonoBehaviour
  {
    public Image itemIconImage;
    public Text yesButtonText;

    public Image yesButtonIconImage;

    public Image premiumImage;

    public Localize inventoryItemTitleText;

    public Text coinCountText;
    public Image coinIconImage;

    private Confirmation confirmation;

    public Task<bool> Confirm()
    {
      if (confirmation == null)
      {
        confirmation = GetComponent<Confirmation>();
      }

      return confirmation.Confirm();
    }

    public void Canceled()
    {
      if (confirmation == null)
      {
        confirmation = GetComponent<Confirmation>();
      }

      confirmation.Cancel();
    }
  }
}
