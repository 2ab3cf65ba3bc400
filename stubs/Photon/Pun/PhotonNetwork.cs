// Stand-in for Photon.Pun.PhotonNetwork: working replacement, its own server for this one process (no network; replies queued to frame end).
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    public static class PhotonNetwork
    {
        private static readonly string[] RegionCodes = { "eu", "us", "ru", "asia", "sa", "in" };
        private static readonly List<object> Targets = new();
        private static readonly Queue<Action> Incoming = new();
        private static readonly Dictionary<int, PhotonView> Views = new();
        private static readonly HashSet<int> AllocatedViewIds = new();
        private static ClientState state = ClientState.PeerCreated;
        private static string region;

        static PhotonNetwork()
        {
            FrameLoop.FrameEnded += DispatchIncoming;
        }

        /// <summary>
        /// The rooms this process's server holds, by name (a host or test may add rooms of other players).
        /// </summary>
        public static readonly Dictionary<string, Room> Rooms = new();

        public static ServerSettings PhotonServerSettings { get; } = new ServerSettings();
        public static LoadBalancingClient NetworkingClient { get; } = new LoadBalancingClient();
        public static AuthenticationValues AuthValues { get; set; }
        public static string GameVersion { get; set; }
        /// <summary>
        /// Only stored in this stub; in PUN, when true, clients load whatever scene the master
        /// client loads.
        /// </summary>
        public static bool AutomaticallySyncScene { get; set; }
        public static bool IsMessageQueueRunning { get; set; } = true;
        public static Player LocalPlayer { get; private set; } = new Player(-1, "", true);
        public static Room CurrentRoom { get; private set; }
        public static ClientState NetworkClientState => state;
        public static bool IsConnected => state != ClientState.PeerCreated && state != ClientState.Disconnected;
        public static bool InRoom => state == ClientState.Joined;
        public static Player MasterClient => CurrentRoom?.GetPlayer(CurrentRoom.MasterClientId);
        public static bool IsMasterClient => CurrentRoom != null && CurrentRoom.MasterClientId == LocalPlayer.ActorNumber;
        public static string CloudRegion => IsConnected ? region : null;
        /// <summary>
        /// Local time since startup in this stub, while PUN's Time is the server's clock, shared by
        /// every client in the room.
        /// </summary>
        public static double Time => UnityEngine.Time.realtimeSinceStartupAsDouble;
        public static Player[] PlayerList => CurrentRoom == null ? new Player[0] : CurrentRoom.Players.Values.OrderBy(p => p.ActorNumber).ToArray();
        public static Player[] PlayerListOthers => PlayerList.Where(p => !p.IsLocal).ToArray();

        private static bool OnMasterServer => state is ClientState.ConnectedToMasterServer or ClientState.JoinedLobby;

        /// <summary>
        /// Drops every room, view, queued message, callback target and the connection, for a fresh start
        /// in the same process.
        /// </summary>
        public static void ResetServer()
        {
            Rooms.Clear();
            Targets.Clear();
            Incoming.Clear();
            Views.Clear();
            AllocatedViewIds.Clear();
            state = ClientState.PeerCreated;
            region = null;
            CurrentRoom = null;
            LocalPlayer = new Player(-1, "", true);
            AuthValues = null;
            IsMessageQueueRunning = true;
            NetworkingClient.RegionHandler = null;
        }

        public static void AddCallbackTarget(object target)
        {
            if (!Targets.Contains(target))
            {
                Targets.Add(target);
            }
        }

        public static void RemoveCallbackTarget(object target) => Targets.Remove(target);

        public static bool ConnectUsingSettings()
        {
            if (IsConnected)
            {
                return false;
            }
            var fixedRegion = PhotonServerSettings.AppSettings.FixedRegion;
            if (!string.IsNullOrEmpty(fixedRegion))
            {
                return ConnectToRegion(fixedRegion);
            }
            StartConnection(ClientState.ConnectingToNameServer);
            Enqueue(() =>
            {
                state = ClientState.ConnectedToNameServer;
                NetworkingClient.RegionHandler = new RegionHandler(RegionCodes);
                ForEachTarget<MonoBehaviourPunCallbacks>(target => target.OnRegionListReceived(NetworkingClient.RegionHandler));
                if (state == ClientState.ConnectedToNameServer)
                {
                    ConnectToRegion(NetworkingClient.RegionHandler.BestRegion.Code);
                }
            });
            return true;
        }

        public static bool ConnectToRegion(string region)
        {
            if (IsConnected && state != ClientState.ConnectedToNameServer || string.IsNullOrEmpty(region))
            {
                return false;
            }
            StartConnection(ClientState.ConnectingToMasterServer);
            Enqueue(() =>
            {
                PhotonNetwork.region = region;
                ReachMasterServer();
            });
            return true;
        }

        private static void StartConnection(ClientState connecting)
        {
            if (!IsConnected)
            {
                LocalPlayer.UserId = string.IsNullOrEmpty(AuthValues?.UserId) ? Guid.NewGuid().ToString() : AuthValues.UserId;
            }
            state = connecting;
        }

        private static void ReachMasterServer()
        {
            state = ClientState.ConnectedToMasterServer;
            ForEachTarget<MonoBehaviourPunCallbacks>(target => target.OnConnectedToMaster());
        }

        public static void Disconnect()
        {
            if (!IsConnected)
            {
                return;
            }
            state = ClientState.Disconnecting;
            Enqueue(() =>
            {
                if (CurrentRoom != null)
                {
                    LeaveCurrentRoom();
                }
                state = ClientState.Disconnected;
                region = null;
                ForEachTarget<MonoBehaviourPunCallbacks>(target => target.OnDisconnected(DisconnectCause.DisconnectByClientLogic));
            });
        }

        /// <summary>
        /// Always 0 in this stub; PUN returns the measured round-trip time to the server in
        /// milliseconds.
        /// </summary>
        public static int GetPing() => 0;

        /// <summary>
        /// Does nothing in this stub; PUN sends its queued outgoing commands right away instead of
        /// waiting for its regular send loop.
        /// </summary>
        public static void SendAllOutgoingCommands()
        {
        }

        public static bool JoinLobby()
        {
            if (!OnMasterServer)
            {
                return false;
            }
            state = ClientState.JoiningLobby;
            // One snapshot of the room list is sent on joining the lobby and no later updates
            // follow, unlike PUN, which keeps sending room list changes while the client stays in
            // the lobby.
            Enqueue(() =>
            {
                state = ClientState.JoinedLobby;
                var rooms = Rooms.Values.Where(room => room.IsVisible).Select(room => new RoomInfo(room)).ToList();
                ForEachTarget<MonoBehaviourPunCallbacks>(target => target.OnRoomListUpdate(rooms));
            });
            return true;
        }

        public static bool FindFriends(string[] friendsUserIds)
        {
            if (!IsConnected || friendsUserIds == null || friendsUserIds.Length == 0)
            {
                return false;
            }
            // No other client reaches this process's server, so every friend is offline.
            var friends = friendsUserIds.Select(id => new FriendInfo { UserId = id, Room = "" }).ToList();
            Enqueue(() => ForEachTarget<MonoBehaviourPunCallbacks>(target => target.OnFriendListUpdate(friends)));
            return true;
        }

        public static bool CreateRoom(string roomName, RoomOptions roomOptions = null)
        {
            if (!OnMasterServer)
            {
                return false;
            }
            state = ClientState.Joining;
            roomName = string.IsNullOrEmpty(roomName) ? Guid.NewGuid().ToString() : roomName;
            Enqueue(() =>
            {
                if (Rooms.ContainsKey(roomName))
                {
                    state = ClientState.ConnectedToMasterServer;
                    ForEachTarget<MonoBehaviourPunCallbacks>(target => target.OnCreateRoomFailed(ErrorCode.GameIdAlreadyExists, "A game with the specified id already exist."));
                    return;
                }
                var room = new Room(roomName, roomOptions);
                Rooms[roomName] = room;
                EnterRoom(room);
            });
            return true;
        }

        public static bool JoinRoom(string roomName)
        {
            if (!OnMasterServer || string.IsNullOrEmpty(roomName))
            {
                return false;
            }
            state = ClientState.Joining;
            Enqueue(() =>
            {
                Rooms.TryGetValue(roomName, out var room);
                var (code, message) =
                    room == null ? (ErrorCode.GameDoesNotExist, "Game does not exist")
                    : !room.IsOpen ? (ErrorCode.GameClosed, "Game closed")
                    : room.MaxPlayers > 0 && room.PlayerCount >= room.MaxPlayers ? (ErrorCode.GameFull, "Game full")
                    : (0, null);
                if (code == 0)
                {
                    EnterRoom(room);
                    return;
                }
                state = ClientState.ConnectedToMasterServer;
                ForEachTarget<MonoBehaviourPunCallbacks>(target => target.OnJoinRoomFailed((short)code, message));
            });
            return true;
        }

        /// <summary>
        /// Unlike PUN, which rejoins as the same actor with its properties kept, this joins again
        /// under a new actor number; leaving also removes the player whatever PlayerTtl says, so no
        /// inactive actor is left to return to.
        /// </summary>
        public static bool RejoinRoom(string roomName) => JoinRoom(roomName);

        private static void EnterRoom(Room room)
        {
            LocalPlayer.ActorNumber = room.NextActorNumber();
            LocalPlayer.IsInactive = false;
            room.Players[LocalPlayer.ActorNumber] = LocalPlayer;
            if (room.GetPlayer(room.MasterClientId) == null)
            {
                room.MasterClientId = LocalPlayer.ActorNumber;
            }
            CurrentRoom = room;
            state = ClientState.Joined;
            ForEachTarget<MonoBehaviourPunCallbacks>(target => target.OnJoinedRoom());
        }

        /// <summary>
        /// After leaving, the client goes back to the master server, so OnConnectedToMaster follows OnLeftRoom.
        /// </summary>
        public static bool LeaveRoom()
        {
            if (!InRoom)
            {
                return false;
            }
            state = ClientState.Leaving;
            Enqueue(() =>
            {
                state = ClientState.ConnectingToMasterServer;
                LeaveCurrentRoom();
                Enqueue(ReachMasterServer);
            });
            return true;
        }

        private static void LeaveCurrentRoom()
        {
            var room = CurrentRoom;
            room.Players.Remove(LocalPlayer.ActorNumber);
            if (room.Players.Count == 0)
            {
                Rooms.Remove(room.Name);
            }
            else if (room.MasterClientId == LocalPlayer.ActorNumber)
            {
                room.MasterClientId = room.Players.Keys.Min();
            }
            CurrentRoom = null;
            LocalPlayer.ActorNumber = -1;
            ForEachTarget<MonoBehaviourPunCallbacks>(target => target.OnLeftRoom());
        }

        public static bool SetMasterClient(Player masterClientPlayer) => CurrentRoom != null && CurrentRoom.SetMasterClient(masterClientPlayer);

        /// <summary>
        /// Events reach only this client's own OnEvent targets; PUN also sends them through the
        /// server to the other selected players.
        /// </summary>
        public static bool RaiseEvent(byte eventCode, object eventContent, RaiseEventOptions raiseEventOptions, SendOptions sendOptions)
        {
            if (!InRoom)
            {
                return false;
            }
            var options = raiseEventOptions ?? RaiseEventOptions.Default;
            var local = LocalPlayer.ActorNumber;
            var toLocal = options.TargetActors != null
                ? options.TargetActors.Contains(local)
                : options.Receivers == ReceiverGroup.All || options.Receivers == ReceiverGroup.MasterClient && IsMasterClient;
            if (toLocal)
            {
                var data = new EventData { Code = eventCode, CustomData = eventContent, Sender = local };
                Enqueue(() => ForEachTarget<IOnEventCallback>(target => target.OnEvent(data)));
            }
            return true;
        }

        public static int AllocateViewID(int ownerId)
        {
            for (var id = ownerId * 1000 + 1; id < ownerId * 1000 + 1000; id++)
            {
                if (GetPhotonView(id) == null && AllocatedViewIds.Add(id))
                {
                    return id;
                }
            }
            throw new InvalidOperationException($"AllocateViewID() failed: actor {ownerId} is out of view ids.");
        }

        public static PhotonView GetPhotonView(int viewID) => Views.TryGetValue(viewID, out var view) && view ? view : null;

        internal static void RegisterView(PhotonView view)
        {
            if (view.ViewID != 0 && GetPhotonView(view.ViewID) == null)
            {
                Views[view.ViewID] = view;
            }
        }

        internal static void UnregisterView(PhotonView view)
        {
            if (view.ViewID != 0 && Views.TryGetValue(view.ViewID, out var known) && ReferenceEquals(known, view))
            {
                Views.Remove(view.ViewID);
                AllocatedViewIds.Remove(view.ViewID);
            }
        }

        internal static void Enqueue(Action message) => Incoming.Enqueue(message);

        /// <summary>
        /// Delivers what was queued before this frame's delivery began; what callbacks send comes next frame.
        /// </summary>
        private static void DispatchIncoming()
        {
            for (var count = Incoming.Count; count > 0 && IsMessageQueueRunning && Incoming.Count > 0; count--)
            {
                Incoming.Dequeue()();
            }
        }

        internal static void ForEachTarget<T>(Action<T> callback)
        {
            foreach (var target in Targets.OfType<T>().ToArray())
            {
                if (target is UnityEngine.Object unityObject && !unityObject || !Targets.Contains(target))
                {
                    continue;
                }
                try
                {
                    callback(target);
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception);
                }
            }
        }

        /// <summary>
        /// Merges changes as Photon does (a null value removes the key) when every expected value matches.
        /// </summary>
        internal static bool ApplyProperties(Hashtable properties, Hashtable changes, Hashtable expected)
        {
            if (expected != null && expected.Any(pair => !Equals(properties[pair.Key], pair.Value)))
            {
                return false;
            }
            foreach (var pair in changes ?? new Hashtable())
            {
                if (pair.Value == null)
                {
                    properties.Remove(pair.Key);
                }
                else
                {
                    properties[pair.Key] = pair.Value;
                }
            }
            return true;
        }
    }
}
