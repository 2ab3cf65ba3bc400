/*
 * Done swaps the smoke bomb in the suitcase for playing gas particles and gas audio; every other
 * state reverses this and stops the gas.
 */
using UnityEngine;

namespace ElteVan.Mimicry.Objects.Interactive.Tasks.School
{
	[RequireComponent(typeof(ActionSubtaskLocation))]
	public class DisinfectSchool : BaseActionSubtask
	{
		[SerializeField] private GameObject smokeBombInSuitcase;
		[SerializeField] private ParticleSystem gas;
		[SerializeField] private GameObject gasAudio;

		protected override void SetState(ActionSubtaskState state)
		{
			var value = state == ActionSubtaskState.Done;
			smokeBombInSuitcase.SetActive(!value);
			gasAudio.SetActive(value);

			if (value) gas.Play();
			else gas.Stop();
		}
	}
}
