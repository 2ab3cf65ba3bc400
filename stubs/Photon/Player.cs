// Stand-in for Photon.Realtime.Player (part of the Photon stand-in that answers as its own server
// for this one process).
using ExitGames.Client.Photon;

namespace Photon.Realtime
{
    public class Player
    {
        public Player(int actorNumber, string nickName, bool isLocal)
        {
            ActorNumber = actorNumber;
            NickName = nickName;
            IsLocal = isLocal;
        }

        public int ActorNumber { get; }
        public string NickName { get; set; }
        public string UserId { get; set; }
        public bool IsLocal { get; }
        public bool IsInactive { get; set; }
        public bool IsMasterClient => global::Photon.Pun.PhotonNetwork.MasterClient == this;
        public Hashtable CustomProperties { get; set; } = new Hashtable();

        /// <summary>
        /// Values kept on this client only and never sent to the room.
        /// </summary>
        public Hashtable LocalProperties { get; } = new Hashtable();

        public bool SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedProperties = null)
        {
            foreach (var pair in propertiesToSet)
            {
                CustomProperties[pair.Key] = pair.Value;
            }
            global::Photon.Pun.PhotonNetwork.RaisePlayerPropertiesChanged(this, propertiesToSet);
            return true;
        }

        public override string ToString() => $"#{ActorNumber:00} '{NickName}'";
    }
}
