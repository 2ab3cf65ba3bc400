// Stand-in for Photon.Realtime RoomInfo, Room and RoomOptions: working replacement (rooms live in PhotonNetwork.Rooms).
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Pun;

namespace Photon.Realtime
{
    public class RoomInfo
    {
        private readonly int playerCount;

        protected RoomInfo(string name)
        {
            Name = name;
        }

        internal RoomInfo(Room room) : this(room.Name)
        {
            IsOpen = room.IsOpen;
            IsVisible = room.IsVisible;
            MaxPlayers = room.MaxPlayers;
            playerCount = room.PlayerCount;
            foreach (var key in room.PropertiesListedInLobby)
            {
                if (room.CustomProperties.ContainsKey(key))
                {
                    CustomProperties[key] = room.CustomProperties[key];
                }
            }
        }

        public string Name { get; }
        /// <summary>
        /// Setting this changes the shared room directly, with no message or callback; in Photon,
        /// setting IsOpen on the current room sends a property change and calls
        /// OnRoomPropertiesUpdate on every client.
        /// </summary>
        public bool IsOpen { get; set; } = true;
        public bool IsVisible { get; set; } = true;
        public int MaxPlayers { get; set; }
        public virtual int PlayerCount => playerCount;
        public Hashtable CustomProperties { get; } = new Hashtable();
    }

    public class Room : RoomInfo
    {
        private int lastActorNumber;

        public Room(string roomName, RoomOptions options) : base(roomName)
        {
            options ??= new RoomOptions();
            IsOpen = options.IsOpen;
            IsVisible = options.IsVisible;
            MaxPlayers = options.MaxPlayers;
            PlayerTtl = options.PlayerTtl;
            PropertiesListedInLobby = options.CustomRoomPropertiesForLobby ?? new string[0];
            PhotonNetwork.ApplyProperties(CustomProperties, options.CustomRoomProperties, null);
        }

        public Dictionary<int, Player> Players { get; } = new();
        public int MasterClientId { get; internal set; }
        public int PlayerTtl { get; set; }
        public string[] PropertiesListedInLobby { get; }
        public override int PlayerCount => Players.Count;

        public Player GetPlayer(int id) => Players.TryGetValue(id, out var player) ? player : null;

        internal int NextActorNumber() => lastActorNumber = Players.Keys.Append(lastActorNumber).Max() + 1;

        public bool SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedProperties = null)
        {
            if (propertiesToSet == null || propertiesToSet.Count == 0 || PhotonNetwork.CurrentRoom != this)
            {
                return false;
            }
            var changes = (Hashtable)propertiesToSet.Clone();
            var expected = (Hashtable)expectedProperties?.Clone();
            PhotonNetwork.Enqueue(() =>
            {
                if (PhotonNetwork.ApplyProperties(CustomProperties, changes, expected))
                {
                    PhotonNetwork.ForEachTarget<IInRoomCallbacks>(target => target.OnRoomPropertiesUpdate(changes));
                }
            });
            return true;
        }

        /// <summary>
        /// Any client may ask; the server switches only if the master is still the one seen when asking.
        /// </summary>
        public bool SetMasterClient(Player masterClientPlayer)
        {
            if (masterClientPlayer == null || PhotonNetwork.CurrentRoom != this)
            {
                return false;
            }
            var expected = MasterClientId;
            PhotonNetwork.Enqueue(() =>
            {
                if (MasterClientId == expected && GetPlayer(masterClientPlayer.ActorNumber) == masterClientPlayer)
                {
                    MasterClientId = masterClientPlayer.ActorNumber;
                    PhotonNetwork.ForEachTarget<IInRoomCallbacks>(target => target.OnMasterClientSwitched(masterClientPlayer));
                }
            });
            return true;
        }
    }

    public class RoomOptions
    {
        public bool IsVisible { get; set; } = true;
        public bool IsOpen { get; set; } = true;
        public int MaxPlayers { get; set; }
        public int PlayerTtl { get; set; }
        public Hashtable CustomRoomProperties { get; set; }
        public string[] CustomRoomPropertiesForLobby { get; set; }
        /// <summary>
        /// Has no effect in this stub; in Photon it lets players in the room see each other's
        /// UserId.
        /// </summary>
        public bool PublishUserId { get; set; }
    }
}
