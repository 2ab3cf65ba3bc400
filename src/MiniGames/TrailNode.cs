/*
 * A trail node whose Type is set in the Inspector and whose sprite is shown or hidden to mark it
 * touched.
 */
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class TrailNode : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer spriteRenderer;
        [field: SerializeField] public TrailNodeType Type { get; private set; }
        
        public void SetActive(bool active) => spriteRenderer.enabled = active;
    }
}
