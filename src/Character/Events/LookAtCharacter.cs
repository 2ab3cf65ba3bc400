/*
 * Mutable event whose only data is a settable PhotonView Character property.
 */
using ElteVan.Mimicry.Utility.Events;
using Photon.Pun;

namespace ElteVan.Mimicry.Character.Events
{
    public class LookAtCharacter : IEvent
    {
        public PhotonView Character { get; set; }
    }
}
