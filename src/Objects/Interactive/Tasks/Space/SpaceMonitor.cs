/*
 * Each frame, shows the floor 1 map on the monitor. If the current monster is in monster form, it
 * then switches to the map of the floor FloorManager records for the monster's marker. Unlike the
 * school monitor, there is no blank screen and no task gate.
 */
using ElteVan.Mimicry.Game.Monster;
using ElteVan.Mimicry.Objects.Floor;
using ElteVan.Mimicry.UI.Markers;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Extensions;

using UnityEngine;

namespace ElteVan.Mimicry.Objects.Interactive.Tasks.Space
{
	public class SpaceMonitor : MonoBehaviour
	{
		[SerializeField] private MaterialSetter materialSetter;
		[SerializeField] private Material screenFloor1;
		[SerializeField] private Material screenFloor2;
		[SerializeField] private GameObject roomNamesFloor1;
		[SerializeField] private GameObject roomNamesFloor2;

		/// <summary>
		/// Fetched once from the monster's children and reused. Unity's null check also treats a
		/// destroyed marker as null, so it is fetched again after its object goes away.
		/// </summary>
		private Marker monsterMarker;

		private MonsterManager MonsterManager => SceneSingleton<MonsterManager>.Instance;

		private void Update()
		{
			// Setting floor 1 first means a floor number other than 1 or 2 still leaves the floor
			// 1 map showing, because SetActiveFloor ignores such values.
			SetActiveFloor(1);

			if (MonsterManager.CurrentMonster == null || MonsterManager.CurrentMonster.GameObject == null)
				return;

			if (MonsterManager.CurrentMonster.Player.IsMonsterForm()) {
				if (monsterMarker == null) {
					var markersHandler = MonsterManager.CurrentMonster.GameObject.GetComponentInChildren<Marker>();
					monsterMarker = markersHandler;
				}

				// An unregistered marker reads as floor 1.
				var floor = SceneSingleton<FloorManager>.Instance.GetMarkerFloor(monsterMarker);
				SetActiveFloor(floor);
			}
		}

		private void SetActiveFloor(int floor)
		{
			switch (floor) {
				case 1:
					materialSetter.SetMaterial(screenFloor1);
					roomNamesFloor1.SetActive(true);
					roomNamesFloor2.SetActive(false);
					break;
				case 2:
					materialSetter.SetMaterial(screenFloor2);
					roomNamesFloor1.SetActive(false);
					roomNamesFloor2.SetActive(true);
					break;
			}
		}
	}
}
