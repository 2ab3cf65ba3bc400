/*
 * Exposes an inspector-assigned Button for other code to hook, and switches a separately assigned
 * Image between enabled and disabled sprites when UpdateImage is called.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Input.Buttons
{
    [RequireComponent(typeof(Image))]
    public class SoundButton : MonoBehaviour
    {
        [SerializeField] private Button button;
        [SerializeField] private Image image;
        [SerializeField] private Sprite enabledImage;
        [SerializeField] private Sprite disabledImage;

        public Button Button => button;
        public void UpdateImage(bool isEnabled)
        {
            image.sprite = isEnabled ? enabledImage : disabledImage;
        }
    }
}
