/*
 * Extends the drifting cell with an image and a saturation effect, and ties the cell's visibility,
 * movement and saturation to a single Active flag.
 */
using ElteVan.Mimicry.Utility;
using UnityEngine;
using UnityEngine.UI;
using Coffee.UIEffects;


namespace ElteVan.Mimicry.MiniGames
{
    public class InfectedCell : OrganicCell
    {
        [SerializeField] private Image image;
        [SerializeField] private UIEffect uIEffect;

        public Vector2 SizeDelta => image.rectTransform.sizeDelta;
        public bool Active { get; private set; }

        public void SetSaturation(float value)
        {
            uIEffect.effectFactor = value;
        }

        /// <summary>
        /// Active cells show, move, take saturation 0 and pick a fresh heading; inactive ones hide,
        /// stop updating, take saturation 1 and have their velocity zeroed.
        /// </summary>
        public void SetActive(bool active)
        {
            Active = active;
            image.enabled = Active;

            SetUpdating(Active);

            if (Active)
            {
                SetSaturation(0f);
                RecalculateDirection();
            }
            else
            {
                SetSaturation(1f);
                DropVelocity();
            }
        }
    }
}
