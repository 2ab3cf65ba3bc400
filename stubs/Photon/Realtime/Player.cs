// Stand-in for Photon.Realtime.Player: working replacement, part of the one-process Photon server (see PhotonNetwork).
using ExitGames.Client.Photon;
using Photon.Pun;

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

        public int ActorNumber { get; internal set; }
        public string NickName { get; set; }
        public string UserId { get; internal set; }
        public bool IsLocal { get; }
        public bool IsInactive { get; set; }
        public bool IsMasterClient => PhotonNetwork.CurrentRoom != null && PhotonNetwork.CurrentRoom.MasterClientId == ActorNumber;
        public Hashtable CustomProperties { get; set; } = new Hashtable();

        /// <summary>
        /// Values kept on this client only and never sent to the room.
        /// </summary>
        public Hashtable LocalProperties { get; } = new Hashtable();

        /// <summary>
        /// In a room the change goes through the server (applied with its callbacks when delivered);
        /// outside a room it is kept locally at once.
        /// </summary>
        public bool SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedProperties = null)
        {
            if (propertiesToSet == null || propertiesToSet.Count == 0)
            {
                return false;
            }
            var room = PhotonNetwork.CurrentRoom;
            if (room == null || room.GetPlayer(ActorNumber) != this)
            {
                return PhotonNetwork.ApplyProperties(CustomProperties, propertiesToSet, expectedProperties);
            }
            var changes = (Hashtable)propertiesToSet.Clone();
            var expected = (Hashtable)expectedProperties?.Clone();
            PhotonNetwork.Enqueue(() =>
            {
                if (PhotonNetwork.ApplyProperties(CustomProperties, changes, expected))
                {
                    PhotonNetwork.ForEachTarget<IInRoomCallbacks>(target => target.OnPlayerPropertiesUpdate(this, changes));
                }
            });
            return true;
        }

        public override bool Equals(object other) => other is Player player && player.ActorNumber == ActorNumber;

        public override int GetHashCode() => ActorNumber;

        public override string ToString() => $"#{ActorNumber:00} '{NickName}'";
    }
}
