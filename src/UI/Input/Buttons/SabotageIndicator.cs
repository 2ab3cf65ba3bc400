/*
 * Display-only counterpart of the sabotage button. Each frame it sets its Image fill to the
 * sabotage charge, full when the manager is Ready and the charging progress otherwise. The
 * background shows while the fill is below 1.
 */
using ElteVan.Mimicry.Game.Sabotage;
using ElteVan.Mimicry.Utility;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Input.Buttons
{
    [RequireComponent(typeof(Image))]
    public class SabotageIndicator : MonoBehaviour
    {
        [SerializeField] private GameObject background;
        
        private Image image;
        
        private SabotageManager SabotageManager => SceneSingleton<SabotageManager>.Instance;

        private void Awake()
        {
            image = GetComponent<Image>();
            // Starts empty until the first Update reads the manager.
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
            image.fillAmount = amount;
            background.SetActive(amount < 1f);
        }
    }
}
