/*
 * Presents a Photon Realtime Player as a character by forwarding every identity, premium and kick
 * query to extension methods on that player, so nothing is cached here.
 */
using ElteVan.Mimicry.Character.Skins;
using ElteVan.Mimicry.Game.Reports;
using ElteVan.Mimicry.Photon;
using Photon.Realtime;

namespace ElteVan.Mimicry.Game.Spawn
{
	public class PlayerInfo : ICharacterInfo
	{
		/// <summary>
		/// Every property reads through this player on each access, so the values follow its
		/// current state.
		/// </summary>
		private readonly Player _player;
		
		public PlayerInfo(Player player)
		{
			_player = player;
		}

		public SpawnType Type => SpawnType.Player;
		public string Id => _player.UserId;
		public string NickName => _player.NickName;
		public string Flag => _player.GetFlag();
		public int Level => _player.GetLevel();
		public SkinData Skin => _player.GetHumanSkin();
		public bool HasPremium => _player.HasPremium();
		public bool IsKicked() => _player.IsKicked();
		public bool IsKicked(KickReason reason) => _player.IsKicked(reason);
		public void Kick(KickReason reason) => _player.Kick(reason);
		public bool IsActive => _player.IsActive();
	}
}
