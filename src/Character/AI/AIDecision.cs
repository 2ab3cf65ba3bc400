using Photon.Pun;

namespace ElteVan.Mimicry.Character.AI
{
    /// <summary>
    /// A condition a brain state checks to choose its next state.
    /// </summary>
    public abstract class AIDecision : MonoBehaviourPunCallbacks
    {
        // Fields

        protected AIBrain _brain;

        // Methods

        protected virtual void Awake()
        {
            _brain = GetComponentInParent<AIBrain>();
        }

        public virtual void Initialization()
        {
        }

        public abstract bool Decide();

        public virtual void OnEnterState()
        {
        }

        public virtual void OnExitState()
        {
        }
    }
}
