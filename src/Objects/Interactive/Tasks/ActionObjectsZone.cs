using UnityEngine;

namespace ElteVan.Mimicry.Objects.Interactive.Tasks
{
    /// <summary>
    /// Groups a task's action stations under the apply location whose task they belong to.
    /// </summary>
    public class ActionObjectsZone : MonoBehaviour
    {
        // Inspector

        [SerializeField]
        private ApplySubtaskLocation applyLocation;

        // Methods

        public ApplySubtaskLocation ApplyLocation => applyLocation;
    }
}
