using I2.Loc;
using UnityEngine;

namespace ElteVan.Mimicry.Shop
{
    /// <summary>
    /// A currency a shop price can be in: its PlayFab code, look, and the texts and coin shop tab
    /// shown when the player has too little of it.
    /// </summary>
    [CreateAssetMenu(fileName = "Currency", menuName = "Mimicry/Shop/Currency Info")]
    public class CurrencyInfo : ScriptableObject
    {
        public string code;
        public bool isVirtual;
        public Sprite icon;
        public Color textColor = Color.white;
        public LocalizedString notEnoughTitle;
        public LocalizedString notEnoughDescription;
        public string coinsShopTab;
    }
}
