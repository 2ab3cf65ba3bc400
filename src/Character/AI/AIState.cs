using System;
using System.Collections.Generic;

namespace ElteVan.Mimicry.Character.AI
{
    /// <summary>
    /// A named brain state: its actions run each frame and its transitions pick the next state.
    /// </summary>
    [Serializable]
    public class AIState
    {
        public string StateName;
        public List<AIAction> Actions = new();
        public List<AITransition> Transitions = new();

        public void EnterState()
        {
            Actions.ForEach(x => x.OnEnterState());
            Transitions.ForEach(x => x.Decision.OnEnterState());
        }

        public void ExitState()
        {
            Actions.ForEach(x => x.OnExitState());
            Transitions.ForEach(x => x.Decision.OnExitState());
        }
    }
}
