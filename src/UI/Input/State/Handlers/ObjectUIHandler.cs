/*
 * Activates its GameObject only while the current UI state is listed and it is visible.
 */
using System.Linq;

namespace ElteVan.Mimicry.UI.Input.State.Handlers
{
    public class ObjectUIHandler : StateUIHandler
    {
        protected override void UpdateState()
        {
            gameObject.SetActive(activeStates.Contains(StateUIManager.CurrentState) && Visible);
        }
    }
}
