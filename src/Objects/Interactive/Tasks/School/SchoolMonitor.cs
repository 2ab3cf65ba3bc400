/*
 * Each frame, drives a monitor screen that stays blank while any task named like taskInfo is
 * unfinished. Once that task is done, the screen shows the floor 1 map by default. If the current
 * monster is in monster form, it instead shows the map of the floor that FloorManager records for
 * the monster's marker. Floor numbers other than 1 and 2 blank the screen.
 */
using System.Linq;

using ElteVan.Mimicry.Game.Monster;
using ElteVan.Mimicry.Game.Tasks;
using ElteVan.Mimicry.Objects.Floor;
using ElteVan.Mimicry.UI.Markers;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Extensions;

using UnityEngine;

namespace ElteVan.Mimicry.Objects.Interactive.Tasks.School
{
	public class SchoolMonitor : MonoBehaviour
	{
		[SerializeField] private TaskInfo taskInfo;
		[SerializeField] private GameObject monsterRadar;
		[SerializeField] private MaterialSetter materialSetter;
		[SerializeField] private Material screenEmpty;
		[SerializeField] private Material screenFloor1;
		[SerializeField] private Material screenFloor2;
		[SerializeField] private GameObject roomNamesFloor1;
		[SerializeField] private GameObject roomNamesFloor2;

		/// <summary>
		/// Fetched from the monster's children the first time it is needed, then reused on later
		/// frames.
		/// </summary>
		private Marker monsterMarker;

		private TaskManager TaskManager => SceneSingleton<TaskManager>.Instance;

		private MonsterManager MonsterManager => SceneSingleton<MonsterManager>.Instance;

		private void Update()
		{
			// Any matching task that is not Completed keeps the screen blank. If no task has this
			// name, the result is false and the radar is shown.
			var any = TaskManager.Tasks.Any(task => task.name == taskInfo.name && task.state != GameTaskState.Completed);

			if (any) {
				SetActiveFloor(-1);
				return;
			}

			// Floor 1 is shown when there is no monster or the monster is not in monster form.
			SetActiveFloor(1);

			if (MonsterManager.CurrentMonster == null || MonsterManager.CurrentMonster.GameObject == null)
				return;

			if (MonsterManager.CurrentMonster.Player.IsMonsterForm()) {
				// Unity's null check also treats a destroyed marker as null, so the marker is
				// fetched again after its object goes away.
				if (monsterMarker == null) {
					var markersHandler = MonsterManager.CurrentMonster.GameObject.GetComponentInChildren<Marker>();
					monsterMarker = markersHandler;
				}

				// A monster marker that no FloorZone has registered reads as floor 1.
				var floor = SceneSingleton<FloorManager>.Instance.GetMarkerFloor(monsterMarker);
				SetActiveFloor(floor);
			}
		}

		private void SetActiveFloor(int floor)
		{
			// The radar is switched on first and switched back off only by the default case. For
			// example, -1 from the unfinished-task check hides it.
			monsterRadar.SetActive(true);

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
				default:
					monsterRadar.SetActive(false);
					materialSetter.SetMaterial(screenEmpty);
					roomNamesFloor1.SetActive(false);
					roomNamesFloor2.SetActive(false);
					break;
			}
		}
	}
}
