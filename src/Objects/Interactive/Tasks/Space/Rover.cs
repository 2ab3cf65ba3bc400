using System.Collections;

using ElteVan.Mimicry.Objects.Doors;

using Photon.Pun;

using UnityEngine;

namespace ElteVan.Mimicry.Objects.Interactive.Tasks.Space
{
	[RequireComponent(typeof(ActionSubtaskLocation))]
	public class Rover : BaseActionSubtask
	{
		[SerializeField] private Switch battery;

		protected override void SetState(ActionSubtaskState state)
		{
			switch (state) {
				case ActionSubtaskState.Disabled:
				case ActionSubtaskState.ToDo:
					battery.CloseSilently();
					break;
				case ActionSubtaskState.Done:
					StartCoroutine(DoneRoutine());
					break;
			}
		}

		private IEnumerator DoneRoutine()
		{
			battery.OpenForced();
			// Waits for the switch to report OPENED before turning the battery into a physics
			// object.
			yield return new WaitUntil(() => battery.state == SwitchState.OPENED);
			battery.gameObject.AddComponent<RigidbodyOnlyMaster>();

			// Only the master client makes the body non-kinematic, so only the master simulates
			// it.
			if (PhotonNetwork.IsMasterClient) battery.GetComponent<Rigidbody>().isKinematic = false;
		}
	}
}
