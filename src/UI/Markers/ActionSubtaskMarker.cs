using ElteVan.Mimicry.Objects.Interactive.Tasks;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Markers
{
    /// <summary>
    /// Marker of an action subtask location; bots walk to it.
    /// </summary>
    public class ActionSubtaskMarker : Marker
    {
        // Inspector

        [SerializeField] private ActionSubtaskLocation actionSubtask;

        public ActionSubtaskLocation ActionSubtask => actionSubtask;
    }
}
