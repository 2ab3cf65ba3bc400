/*
 * Each frame, disables this object's AudioSource once any task named like taskInfo is Completed,
 * and keeps it enabled otherwise.
 */
using System.Linq;

using ElteVan.Mimicry.Game.Tasks;
using ElteVan.Mimicry.Utility;

using UnityEngine;

namespace ElteVan.Mimicry.Objects.Interactive.Tasks.Space
{
	[RequireComponent(typeof(AudioSource))]
	public class FusionReactorSound : MonoBehaviour
	{
		[SerializeField] private TaskInfo taskInfo;

		private TaskManager TaskManager => SceneSingleton<TaskManager>.Instance;

		private AudioSource audioSource;

		private void OnEnable()
		{
			// Fetched on each enable, so Update always has the source before it runs.
			audioSource = GetComponent<AudioSource>();
		}

		private void Update()
		{
			var any = TaskManager.Tasks.Any(task => task.name == taskInfo.name && task.state == GameTaskState.Completed);
			audioSource.enabled = !any;
		}
	}
}
