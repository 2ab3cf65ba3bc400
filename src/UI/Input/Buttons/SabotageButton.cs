/*
 * Shows sabotage charge as the fill of this object's Image and enables the touch button once
 * charging is complete. Each frame it reads the scene's sabotage manager. The Ready state counts
 * as full; otherwise the charging progress is the fill.
 */
using ElteVan.Mimicry.Game.Sabotage;
using ElteVan.Mimicry.Utility;
using Rewired.ComponentControls;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Input.Buttons
{
    [RequireComponent(typeof(Image))]
    [RequireComponent(typeof(TouchButton))]
    public class SabotageButton : MonoBehaviour
    {
        [SerializeField] private GameObject background;

        private Image image;
        private TouchButton button;
        
        private SabotageManager SabotageManager => SceneSingleton<SabotageManager>.Instance;

        private void Awake()
        {
            image = GetComponent<Image>();
            button = GetComponent<TouchButton>();
            SetFillAmount(0);
        }

        private void Update()
        {
            if (SabotageManager.State == SabotageState.Ready)
            {
                SetFillAmount(1);
            }
            else
            {
                SetFillAmount(SabotageManager.ChargingProgress);
            }
        }

        private void SetFillAmount(float amount)
        {
            // Exact comparison: progress 0.4 gives a 40% fill, a disabled button and a visible
            // background, and only a fill of exactly 1 enables the button.
            button.interactable = amount == 1;
            image.fillAmount = amount;
            background.SetActive(amount < 1f);
        }
    }
}
