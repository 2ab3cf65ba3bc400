using System;

namespace ElteVan.Mimicry.Character.AI
{
    /// <summary>
    /// Represents a transition between AI states based on a decision.
    /// </summary>
    [Serializable]
    public class AITransition
    {
        /// <summary>
        /// The decision that toggles the transition.
        /// </summary>
        public AIDecision Decision;
        
        /// <summary>
        /// The state to transition to if the decision is true.
        /// </summary>
        public string TrueState;
        
        /// <summary>
        /// The state to transition to if the decision is false.
        /// </summary>
        public string FalseState;
    }
}
