/*
 * Every frame, scales the character uniformly in proportion to the anchor rect's height, so the
 * model follows the layout's size.
 */
using UnityEngine;

namespace ElteVan.Mimicry.UI.Menus
{
    public class CharacterScale : MonoBehaviour
    {
        [SerializeField]
        private GameObject character;
        [SerializeField]
        private RectTransform anchor;

        [SerializeField]
        private float scaleCoeff = 0.36f;

        private void Update()
        {
            // With the default coefficient 0.36 and an anchor 500 units tall, all three axes scale
            // to 180.
            var scaleFactor = scaleCoeff * anchor.rect.height;
            var scale = new Vector3(scaleFactor, scaleFactor, scaleFactor);
            character.transform.localScale = scale;
        }
    }
}
