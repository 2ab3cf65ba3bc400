using UnityEngine;

namespace ElteVan.Mimicry.UI
{
    /// <summary>
    /// Icons shared by several menus and popups.
    /// </summary>
    [CreateAssetMenu(fileName = "Sprites", menuName = "Mimicry/UI/Sprites")]
    public class Sprites : ScriptableObject
    {
        public Sprite muted;
        public Sprite unmuted;
        public Sprite friendshipConfirmation;
        public Sprite invitationConfirmation;
        public Sprite gold;
        public Sprite silver;
        public Sprite xp;
    }
}
