/*
 * Describes one rules page: a localized section and description, an image, an optional image for
 * the Standalone platform and a flag that marks mobile-only pages.
 */
using I2.Loc;
using ElteVan.Mimicry.Game;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Menus
{
    [System.Serializable]
    public class RuleInfo
    {
        public LocalizedString section;
        public LocalizedString description;
        public Sprite image;
        public Sprite imageSteam;
        public bool onlyMobile;

        public Sprite GetImage()
        {
            // On Standalone the alternate image is used when it is assigned. Unity's object truth
            // test treats an unassigned sprite as false, so image is returned otherwise.
            if (GameManager.Instance.Platform == Utility.Platform.Standalone && imageSteam)
            {
                return imageSteam;
            }

            return image;
        }
    }
}
