/*
 * Applies the owning player's upgrade skills to a float value. GetSkill fetches skills from the
 * PhotonView owner and caches them once found, then picks the human or monster list and finds the
 * skill by name. UpgradeSkill adds it as a flat amount or as a percentage, at 30% strength in
 * deathmatch. The value is left untouched when the skill, owner or unit is missing.
 */
using System.Collections.Generic;
using System.Linq;
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.Photon;
using Photon.Pun;
using UnityEngine;

namespace ElteVan.Mimicry.Character.Upgrade
{
	[System.Serializable]
	public class CharacterSkill
	{
		public string name;
		public float value;
		public string units;
	}

	[System.Serializable]
	public class CharacterSkills
	{
		public List<CharacterSkill> human = new List<CharacterSkill>();
		public List<CharacterSkill> monster = new List<CharacterSkill>();
	}

	public class SkillController : MonoBehaviourPun
	{
		private class SkillUnits
		{
			public const string Value = "value";
			public const string Percent = "percent";
		}

		private CharacterSkills skills;

		public void UpgradeSkill(CharacterType type, string skillName, ref float skillValue)
		{
			var needUpdateSkill = GetSkill(type, skillName);

			if (needUpdateSkill == null)
				return;

			var value = GameModeObjectsManager.IsDeathmatch ? 0.3f * needUpdateSkill.value : needUpdateSkill.value;

			switch (needUpdateSkill.units)
			{
				case SkillUnits.Value:
					skillValue += value;
					return;
				
				case SkillUnits.Percent:
					// For example, a percent value of 20 turns 3.5 into 3.5 × 1.2 = 4.2.
					skillValue *= ((100f + value) / 100f);
					return;
			}
		}

		private CharacterSkill GetSkill(CharacterType type, string skillName)
		{
			if (skills == null)
				skills = photonView.Owner?.GetSkills();

			var character = type == CharacterType.Human ? skills?.human : skills?.monster;
			
			return character?.SingleOrDefault(x => x.name == skillName);
		}
	}
}
