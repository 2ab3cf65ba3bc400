/*
 * PlayFab reward identifiers as snake_case constants, grouped by who earns them: human actions,
 * monster actions, a suicide entry, and top-three placements.
 */
namespace ElteVan.Mimicry.User.PlayFab
{
	public static class Rewards
	{
		public const string HumanTaskItemApply = "human_task_item_apply";

		public const string HumanTaskActionComplete = "human_task_action_complete";

		public const string HumanStun = "human_stun";

		public const string HumanMonsterKill = "human_monster_kill";

		public const string HumanHumanKill = "human_human_kill";

		public const string HumanSabotagePointEnable = "human_sabotage_point_enable";

		public const string HumanGateOpen = "human_gate_open";

		public const string HumanGateEscape = "human_gate_escape";

		public const string HumanHatchEscape = "human_hatch_escape";

		/// <summary>
		/// The four monster kill keys combine a form, monster or human, with a kill target, human
		/// or monster.
		/// </summary>
		public const string MonsterMonsterFormHumanKill = "monster_monster_form_human_kill";

		public const string MonsterMonsterFormMonsterKill = "monster_monster_form_monster_kill";

		public const string MonsterHumanFormHumanKill = "monster_human_form_human_kill";

		public const string MonsterHumanFormMonsterKill = "monster_human_form_monster_kill";

		public const string MonsterSabotageComplete = "monster_sabotage_complete";

		public const string Suicide = "suicide";

		/// <summary>
		/// Placement keys embed the rank number, e.g. player_2_place for second place.
		/// </summary>
		public const string Player1Place = "player_1_place";

		public const string Player2Place = "player_2_place";

		public const string Player3Place = "player_3_place";
	}
}
