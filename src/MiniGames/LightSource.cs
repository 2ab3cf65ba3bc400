/*
 * Shows one of two wire images, active or inactive, and hides the other, so exactly one is
 * visible. Reset returns it to the inactive image.
 */
using ElteVan.Mimicry.Objects;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.MiniGames
{
    public class LightSource : MonoBehaviour, IResettable
    {
        [SerializeField] private Image wireLightSourceActive;
        [SerializeField] private Image wireLightSourceInactive;

        public void Reset()
        {
            ChangeLightSourceActive(false);
        }

        public void ChangeLightSourceActive(bool value)
        {
            wireLightSourceActive.enabled = value;
            wireLightSourceInactive.enabled = !value;
        }
    }
}
