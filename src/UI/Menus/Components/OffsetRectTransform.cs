/*
 * While enabled, shifts a RectTransform by a fixed offset, but only on one configured platform and
 * optionally not when ads are turned off. It restores the original anchored position on disable.
 */
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.UI.Routing;
using ElteVan.Mimicry.Utility;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Menus.Components
{
    [RequireComponent(typeof(RectTransform))]
    public class OffsetRectTransform : MonoBehaviour
    {
        [SerializeField]
        private Platform platform;
        [SerializeField]
        private Vector2 offset;
        [SerializeField]
        private bool ignoreIfNoAds;

        private RectTransform rectTransform;
        private Vector2 startPosition;

        private GameManager GameManager => Singleton<GameManager>.Instance;

        private void Awake()
        {
            rectTransform = GetComponent<RectTransform>();
            // Recorded once in Awake, so the offset is always applied to the original position and
            // never accumulates across enable cycles.
            startPosition = rectTransform.anchoredPosition;
        }

        private void OnEnable()
        {
            if (GameManager.Platform != platform) return;
            // With ignoreIfNoAds set, a user without ads keeps the original position.
            if (this.ignoreIfNoAds && GameManager.AdsManager.IsNoAds) return;

            var newPosition = new Vector2(startPosition.x + offset.x, startPosition.y + offset.y);
            rectTransform.anchoredPosition = newPosition;
        }

        private void OnDisable()
        {
            rectTransform.anchoredPosition = startPosition;
        }
    }
}
