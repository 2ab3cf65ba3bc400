/*
 * Shows one spin instruction: the direction by mirroring an arrow image, the turn count as text,
 * and a check mark once it is done. Initialize always hides the check mark.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.MiniGames
{
    public class InstructionView : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI spinCount;
        [SerializeField] private GameObject checkMark;
        [SerializeField] private Image directionImage;

        public void Initialize(SpinInstructionData instruction)
        {
            SetDirection(instruction.SpinDirection);
            SetCount(instruction.TargetSpins);
            SetActive(false);
        }
        
        public void SetDirection(SpinDirection direction)
        {
            switch (direction)
            {
                case SpinDirection.Clockwise:
                    // Clockwise mirrors the image horizontally, and CounterClockwise mirrors both
                    // axes. Any other value leaves the scale unchanged.
                    directionImage.rectTransform.localScale = new Vector3(-1, 1, 1);
                    break;
                case SpinDirection.CounterClockwise:
                    directionImage.rectTransform.localScale = new Vector3(-1, -1, 1);
                    break;
            }
        }

        public void SetCount(int count)
        {
            spinCount.text = count.ToString();
        }

        /// <summary>
        /// Only the check mark toggles; the view itself stays visible.
        /// </summary>
        public void SetActive(bool active)
        {
            checkMark.SetActive(active);
        }
    }
}
