/*
 * Displays one upgradable skill: its price with a coin icon, the current and next bonus, and a
 * progress slider. The owning panel writes all of these through set-only properties. The info
 * button opens a localized alert. The buy button raises an event carrying the skill id, the shown
 * name, the shown price text and the coin info.
 */
using System;
using System.Threading.Tasks;
using ElteVan.Mimicry.Shop;
using ElteVan.Mimicry.UI.Menus;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

namespace ElteVan.Mimicry.UI.Menus.Upgrade
{
    public class UpgradeSkillCell : MonoBehaviour
    {
        [SerializeField] private string skillId;
        [SerializeField] private TMPro.TMP_Text skillName;
        [SerializeField] private TMPro.TMP_Text currentLevel;
        [SerializeField] private TMPro.TMP_Text nextLevel;
        [SerializeField] private Slider progressSlider;
        [SerializeField] private Button infoButton;
        [SerializeField] private LocalizedString infoTerm;
        [SerializeField] private Button buyButton;
        [SerializeField] private TMPro.TMP_Text price;
        [SerializeField] private Image coinImage;

        /// <summary>
        /// Starts with an empty handler so Invoke works even when nothing has subscribed.
        /// </summary>
        public event Action<string, string, string, CurrencyInfo> onUpgradeSkill = (_, _, _, _) => { };

        private CurrencyInfo coinInfo;
        private readonly Subscriptions subscriptions = new Subscriptions();
        
        public string SkillId => skillId;

        /// <summary>
        /// The price is stored only as text, so the buy event passes it on as that string.
        /// </summary>
        public int Price
        {
            set => price.text = value.ToString();
        }

        public CurrencyInfo CoinInfo
        {
            set
            {
                coinInfo = value;
                coinImage.sprite = coinInfo.icon;
            }
        }

        public string CurrentLevel
        {
            set => currentLevel.text = value;
        }

        public string NextLevel
        {
            set => nextLevel.text = value;
        }

        public int Progress
        {
            set => progressSlider.value = value;
        }
        
        private void OnEnable()
        {
            subscriptions
                .Add(infoButton.onClick.Subscribe(ShowSkillInfo))
                .Add(buyButton.onClick.Subscribe(() => onUpgradeSkill.Invoke(skillId, skillName.text, price.text, coinInfo)));
        }

        private void OnDisable()
        {
            subscriptions.UnsubscribeAll();
        }

        /// <summary>
        /// infoTerm is converted to its translated string before it is handed to the alert.
        /// </summary>
        private async Task ShowSkillInfo()
        {
            await SceneSingleton<Popups.DefaultAlert>.Instance.Show((string)infoTerm);
        }

        public void RemoveBuyButton()
        {
            buyButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Puts placeholder dashes and an empty slider in place until real data is written.
        /// </summary>
        public void Clear()
        {
            price.text = "-";
            nextLevel.text = "-";
            currentLevel.text = "-";
            progressSlider.value = 0;
        }
    }
}
