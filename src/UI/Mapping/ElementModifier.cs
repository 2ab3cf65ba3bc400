/*
 * Edits the scale and alpha of one selected map model through two sliders. Select moves the
 * selection flag from the previous model to the new one and sets both sliders from that model
 * without raising their events. After that, each slider change is converted into the model's range
 * and written to the selected model.
 */
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Mapping
{
    public class ElementModifier : MonoBehaviour
    {
        [SerializeField]
        private Slider scaleSlider;
        [SerializeField]
        private Slider alphaSlider;
        [SerializeField]
        private float minScale = 0.5f;
        [SerializeField]
        private float maxScale = 2;
        [SerializeField]
        private float minAlpha = 0.25f;

        /// <summary>
        /// Model that both sliders write to; while it is null, slider moves change nothing.
        /// </summary>
        private MapDataModel selected;

        private void OnEnable()
        {
            // Listeners are added here and removed in OnDisable, so a disable/enable cycle does
            // not register a second copy.
            scaleSlider.onValueChanged.AddListener(ChangeScale);
            alphaSlider.onValueChanged.AddListener(ChangeAlpha);
        }

        private void OnDisable()
        {
            scaleSlider.onValueChanged.RemoveListener(ChangeScale);
            alphaSlider.onValueChanged.RemoveListener(ChangeAlpha);
        }

        public void Select(MapDataModel model)
        {
            if (selected != null)
                selected.Selected.Value = false;

            selected = model;
            if (selected != null)
            {
                selected.Selected.Value = true;
                // Only Scale.x is read because ChangeScale always writes a uniform Vector2.one *
                // scale. This call and ChangeScale pass the same two ranges to CalculateRatio in
                // swapped order.
                scaleSlider.SetValueWithoutNotify(selected.Scale.Value.x.CalculateRatio(0, scaleSlider.maxValue, minScale, maxScale));
                alphaSlider.SetValueWithoutNotify(selected.Alpha.Value.CalculateRatio(0, alphaSlider.maxValue, minAlpha, 1));
            }
        }

        private void ChangeScale(float scale)
        {
            scale = scale.CalculateRatio(minScale, maxScale, 0, scaleSlider.maxValue);

            if (selected != null)
                selected.Scale.Value = Vector2.one * scale;
        }

        private void ChangeAlpha(float alpha)
        {
            alpha = alpha.CalculateRatio(minAlpha, 1, 0, alphaSlider.maxValue);

            if (selected != null)
                selected.Alpha.Value = alpha;
        }
    }
}
