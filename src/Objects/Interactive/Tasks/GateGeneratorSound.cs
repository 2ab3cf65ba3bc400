/*
 * Checks every frame whether any task named after taskInfo is not yet Completed. The AudioSource
 * is enabled only when no such task remains, either because all are Completed or because none
 * exist.
 */
using System.Linq;
using ElteVan.Mimicry.Game.Tasks;
using ElteVan.Mimicry.Utility;
using UnityEngine;

namespace ElteVan.Mimicry.Objects.Interactive.Tasks
{
    [RequireComponent(typeof(AudioSource))]
    public class GateGeneratorSound : MonoBehaviour
    {
        [SerializeField]
        TaskInfo taskInfo;

        AudioSource audioSource;

        TaskManager TaskManager => SceneSingleton<TaskManager>.Instance;

        void OnEnable()
        {
            // Cached on each enable; RequireComponent ensures the component is present.
            audioSource = GetComponent<AudioSource>();
        }

        void Update()
        {
            var isSoundEnabled = TaskManager.Tasks.Any(task => task.name == taskInfo.name &&
                                                               task.state != GameTaskState.Completed);
            audioSource.enabled = !isSoundEnabled;
        }
    }
}
