/*
 * Recolours one UI Graphic between an inspector-set default colour and target colour.
 */
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Mapping
{
    public class Colorizer : MonoBehaviour
    {
        [SerializeField]
        private Graphic graphic;
        [SerializeField]
        private Color defaultColor;
        [SerializeField]
        private Color targetColor;

        public void SetDefaultColor()
        {
            // The graphic's current alpha is read before the write and passed to SetAlphaChannel
            // together with the chosen colour.
            graphic.color = defaultColor.SetAlphaChannel(graphic.color.a);
        }

        public void SetTargetColor()
        {
            graphic.color = targetColor.SetAlphaChannel(graphic.color.a);
        }
    }
}
