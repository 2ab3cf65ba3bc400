/*
 * Base behaviour for one game phase. Enabling the component runs StartStrategy and then one
 * UpdateStrategy pass. Disabling it stops its coroutines and drops every subscription that
 * subclasses added to the shared set.
 */
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using Photon.Pun;

namespace ElteVan.Mimicry.Game.Phases
{
	public abstract class BasePhaseStrategy: MonoBehaviourPunCallbacks
	{
		protected BasePhaseStrategy() {}

		public abstract GamePhase Phase { get; }
		
		protected readonly Subscriptions subscriptions = new();

		protected virtual void StartStrategy()
		{
		}

		public virtual void UpdateStrategy()
		{
		}

		public override void OnEnable()
		{
			base.OnEnable();

			StartStrategy();
			UpdateStrategy();
		}

		public override void OnDisable()
		{
			base.OnDisable();

			StopAllCoroutines();
			subscriptions.UnsubscribeAll();
		}
	}
}
