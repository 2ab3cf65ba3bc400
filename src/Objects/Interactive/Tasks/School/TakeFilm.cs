using UnityEngine;

namespace ElteVan.Mimicry.Objects.Interactive.Tasks.School
{
	[RequireComponent(typeof(ActionSubtaskLocation))]
	public class TakeFilm : BaseActionSubtask
	{
		[SerializeField] private GameObject film;
		[SerializeField] private AudioSource camaraSource;

		protected override void SetState(ActionSubtaskState state)
		{
			// The film disappears once Done; the camera sound plays while Disabled and stops at
			// Done.
			film.SetActive(state != ActionSubtaskState.Done);

			switch (state) {
				case ActionSubtaskState.Disabled:
					camaraSource.Play();
					break;
				case ActionSubtaskState.Done:
					camaraSource.Stop();
					break;
			}
		}
	}
}
