using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Utility;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Menus.Components
{
    public class PlatformActivator : MonoBehaviour
    {
        [SerializeField]
        private PlatformMask platforms;

        private void Awake()
        {
            // Keeps the object only when the mask includes the game's platform, whose value is the
            // same-named mask bit.
            if (!platforms.HasFlag((PlatformMask) GameManager.Instance.Platform))
                gameObject.SetActive(false);
        }
    }
}
