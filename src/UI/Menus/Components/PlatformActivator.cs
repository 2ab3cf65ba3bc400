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
            // Keeps the object only when the mask includes Standalone; the mask is checked against
            // that flag alone, whatever platform is running.
            if (!platforms.HasFlag(PlatformMask.Standalone))
                gameObject.SetActive(false);
        }
    }
}
