using UnityEngine;

namespace ElteVan.Mimicry.Character.AI
{
    /// <summary>
    /// A step a bot performs every frame while its state is active.
    /// </summary>
    public abstract class AIAction : MonoBehaviour
    {
        // Fields

        protected AIBrain _brain;

        public bool ActionInProgress { get; protected set; }

        // Methods

        protected virtual void Awake()
        {
            _brain = GetComponentInParent<AIBrain>();
        }

        public virtual void Initialization()
        {
        }

        public abstract void PerformAction();

        public virtual void OnEnterState()
        {
            ActionInProgress = true;
        }

        public virtual void OnExitState()
        {
            ActionInProgress = false;
        }
    }
}
