// Stand-in for Photon.Pun.PhotonNetwork (part of the Photon stand-in: the Photon cloud is a game
// server that is not rebuilt; this answers as its own server for this one process).
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Realtime;

namespace Photon.Pun
{
    public static class PhotonNetwork
    {
        internal static readonly List<MonoBehaviourPunCallbacks> CallbackTargets = new();

        public static Player LocalPlayer { get; private set; } = new Player(1, "", true);
        public static Player MasterClient => InRoom ? LocalPlayer : null;
        public static bool InRoom { get; internal set; }
        public static bool IsMasterClient => InRoom && MasterClient == LocalPlayer;
        public static bool IsConnected { get; internal set; }
        public static string NickName
        {
            get => LocalPlayer.NickName;
            set => LocalPlayer.NickName = value;
        }

        public static Player[] PlayerList => InRoom ? new[] { LocalPlayer } : new Player[0];

        public static Player[] PlayerListOthers => PlayerList.Where(p => !p.IsLocal).ToArray();

        internal static void RaisePlayerPropertiesChanged(Player player, Hashtable changed)
        {
            foreach (var target in CallbackTargets.ToArray())
            {
                target.OnPlayerPropertiesUpdate(player, changed);
            }
        }
    }

    public enum RpcTarget
    {
        All,
        Others,
        MasterClient,
        AllBuffered,
        OthersBuffered,
        AllViaServer,
        AllBufferedViaServer
    }

    [System.AttributeUsage(System.AttributeTargets.Method)]
    public sealed class PunRPC : System.Attribute
    {
    }
}
