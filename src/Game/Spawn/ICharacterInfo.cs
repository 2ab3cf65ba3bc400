/*
 * Read-only view of a spawned player or bot, with identity, level, skin and premium flag, plus
 * kick tracking: IsKicked with or without a reason, and Kick(reason).
 */
using ElteVan.Mimicry.Character.Skins;
using ElteVan.Mimicry.Game.Reports;

namespace ElteVan.Mimicry.Game.Spawn
{
	public interface ICharacterInfo
	{
		SpawnType Type { get; }

		string Id { get; }

		string NickName { get; }

		string Flag { get; }

		int Level { get; }

		SkinData Skin { get; }

		bool HasPremium { get; }

		bool IsKicked();

		bool IsKicked(KickReason reason);

		void Kick(KickReason reason);

		bool IsActive { get; }
	}
}
