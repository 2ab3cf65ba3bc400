/*
 * Acts as a trigger volume that assigns whatever enters it to this zone's floor in FloorManager.
 * Player-tagged colliders are resolved to their spawned character, whose child Marker is moved to
 * this floor; for the local player the current floor is also updated. Any other collider is
 * checked, in a fixed order, for task, sabotage, hatch or gate components that carry a child
 * Marker.
 */
using ElteVan.Mimicry.Game.Hatches;
using ElteVan.Mimicry.Game.Sabotage;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Objects.Interactive;
using ElteVan.Mimicry.Objects.Interactive.Tasks;
using ElteVan.Mimicry.UI.Markers;
using ElteVan.Mimicry.Utility;

using Opsive.UltimateCharacterController.Character;

using Photon.Pun;

using UnityEngine;

namespace ElteVan.Mimicry.Objects.Floor
{
	[RequireComponent(typeof(Collider))]
	public class FloorZone : MonoBehaviourPun
	{
		[SerializeField] private int floor;

		private void OnTriggerEnter(Collider other)
		{
			if (TryGetCharacter(other, out var character)) {
				// TryGetCharacter returns true for every Player-tagged collider, even when
				// SpawnManager has no character for it, so the null case is filtered out here.
				if (character != null) {
					var marker = character.GameObject.GetComponentInChildren<Marker>();
					SceneSingleton<FloorManager>.Instance.AddFloorMarker(floor, marker);

					if (character.IsLocalPlayer) {
						SceneSingleton<FloorManager>.Instance.CurrentPlayerFloor = floor;
					}
				}
			}
			else {
				// The checks short-circuit, so the first listed component type that yields a
				// marker decides which marker is registered.
				if (
					TryGetMarker<PickupSubtaskLocation>(other, out var marker) ||
					TryGetMarker<ApplySubtaskLocation>(other, out marker) ||
					TryGetMarker<SabotageDeactivationPoint>(other, out marker) ||
					TryGetMarker<Hatch>(other, out marker) ||
					TryGetMarker<GatePanel>(other, out marker)
				) {
					SceneSingleton<FloorManager>.Instance.AddFloorMarker(floor, marker);
				}
			}
		}

		private static bool TryGetCharacter(Collider collider, out SpawnedCharacter character)
		{
			if (collider.CompareTag("Player")) {
				// The character is looked up by the root object that holds the locomotion
				// component, not by the collider's own object.
				var locomotion = collider.GetComponentInParent<UltimateCharacterLocomotion>();
				character = SceneSingleton<SpawnManager>.Instance.GetCharacter(locomotion.gameObject);
				return true;
			}

			character = null;
			return false;
		}

		private static bool TryGetMarker<T>(Collider collider, out Marker marker) where T : MonoBehaviour
		{
			marker = null;
			// Looks only on the collider's own object, while the Marker is searched for in that
			// component's children.
			var component = collider.GetComponent<T>();

			if (component != null) {
				marker = component.GetComponentInChildren<Marker>();
			}

			return marker != null;
		}
	}
}
