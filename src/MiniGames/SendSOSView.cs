/*
 * Shows fails as a row of marker images: Reset unchecks all of them, and SetFailMarkers checks the
 * first failCount.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.MiniGames
{
    public class SendSOSView : MonoBehaviour
    {
        [SerializeField] private Image[] failMarkers = default;
        [SerializeField] private Sprite uncheckedMarkerTexture = default;
        [SerializeField] private Sprite checkedMarkerTexture = default;

        public void Reset()
        {
            foreach (var marker in failMarkers)
            {
                marker.sprite = uncheckedMarkerTexture;
            }
        }

        public void SetFailMarkers(int failCount)
        {
            // Only ever sets markers to checked, so a lower count leaves earlier markers checked;
            // a count above the array length throws IndexOutOfRangeException.
            for (int i = 0; i < failCount; i++)
            {
                failMarkers[i].sprite = checkedMarkerTexture;
            }
        }
    }
}
