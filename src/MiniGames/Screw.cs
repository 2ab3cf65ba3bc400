/*
 * Screw target that exposes its collider for overlap tests. SetImage resizes the image to the
 * sprite's native pixel size.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.MiniGames
{
    public class Screw : MonoBehaviour
    {
        [SerializeField]
        private BoxCollider2D boxCollider;
        [SerializeField]
        private Image image;

        public BoxCollider2D Collider => boxCollider;

        public void SetImage(Sprite sprite)
        {
            image.sprite = sprite;
            image.rectTransform.sizeDelta = sprite.rect.size;
        }
    }
}
