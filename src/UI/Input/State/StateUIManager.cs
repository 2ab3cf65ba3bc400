/*
 * Holds the scene's current UI state and dispatches StateUIUpdated only when the state actually
 * changes. It remembers a single previous state. For example, Game then Hide then SetLastState
 * gives Game, and a second SetLastState goes back to Hide.
 */
using ElteVan.Mimicry.UI.Events;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.UI.Input.State
{
    public class StateUIManager : SceneSingleton<StateUIManager>
    {
        private StateUI lastState;

        public StateUI CurrentState { get; private set; }
        
        public void SetState(StateUI newState)
        {
            if (CurrentState != newState)
            {
                lastState = CurrentState;
                CurrentState = newState;
                EventBus.Dispatch(new StateUIUpdated());
            }
        }

        public void SetLastState()
        {
            SetState(lastState);
        }
    }
}
