using UnityEngine;

namespace ElteVan.Mimicry.Game
{
    /// <summary>
    /// Shared icons (currencies, voice mute, invitations), kept in one asset reachable through
    /// GameManager.
    /// </summary>
    [CreateAssetMenu(fileName = "Sprites", menuName = "Mimicry/Sprites")]
    public class Sprites : ScriptableObject
    {
        public Sprite gold;
        public Sprite silver;
        public Sprite xp;
        public Sprite muted;
        public Sprite unmuted;
        public Sprite friendshipConfirmation;
        public Sprite invitationConfirmation;
    }
}
