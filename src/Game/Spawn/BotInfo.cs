/*
 * Describes a bot as a character whose identity fields are set directly, with premium always off
 * and its kick state held locally rather than on a network player.
 */
using ElteVan.Mimicry.Character.Skins;
using ElteVan.Mimicry.Game.Reports;

namespace ElteVan.Mimicry.Game.Spawn
{
	public class BotInfo : ICharacterInfo
	{
		/// <summary>
		/// Only the latest Kick call is kept, and IsActive stays true while this is None.
		/// </summary>
		private KickReason _kickReason = KickReason.None;

		public SpawnType Type => SpawnType.Bot;
		public string Id { get; set; }
		public string NickName { get; set; }
		public string Flag { get; set; }
		public int Level { get; set; }
		public SkinData Skin { get; set; }
		public bool HasPremium => false;
		public bool IsActive => !IsKicked();

		public bool IsKicked()
		{
			return _kickReason != KickReason.None;
		}

		public bool IsKicked(KickReason reason)
		{
			return _kickReason == reason;
		}

		public void Kick(KickReason reason)
		{
			_kickReason = reason;
		}
	}
}
