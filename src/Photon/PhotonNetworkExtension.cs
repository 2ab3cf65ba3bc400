/*
 * Static shortcuts to PhotonNetwork's player lists, plus filtered copies that drop inactive and
 * locally kicked players. Each filtered property builds a new array on every read.
 */
using Photon.Pun;
using Photon.Realtime;
using System.Linq;

namespace ElteVan.Mimicry.Photon
{
	public static class PhotonNetworkExtension
	{
		public static Player[] Players => PhotonNetwork.PlayerList;
		public static Player[] PlayersOthers => PhotonNetwork.PlayerListOthers;

		public static Player[] ActivePlayers => Players
			.Where(player => !player.IsInactive && !player.IsKicked())
			.ToArray();
		public static Player[] ActivePlayersOthers => PlayersOthers
			.Where(player => !player.IsInactive && !player.IsKicked())
			.ToArray();
	}
}
