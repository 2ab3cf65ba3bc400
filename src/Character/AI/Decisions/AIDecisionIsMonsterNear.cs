/*
 * Decides whether the brain's target is within distance, optionally only while the target is in
 * monster form. It also retargets the brain on any player whose changed properties mark them as a
 * monster.
 */
using ExitGames.Client.Photon;

using ElteVan.Mimicry.Game.Sabotage;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Utility;
using UnityEngine;
using ElteVan.Mimicry.Photon;

namespace ElteVan.Mimicry.Character.AI.Decisions
{
    public class AIDecisionIsMonsterNear : AIDecision
    {
        [SerializeField]
        private float distance;
        [SerializeField]
        private bool onlyMonsterForm;

        public override bool Decide()
        {
            if(!_brain.HasTarget() || (onlyMonsterForm && !_brain.Target.IsMonsterForm()))
            {
                return false;
            }

            // Plain 3D distance from this object, so height differences count too.
            return Vector3.Distance(gameObject.transform.position, _brain.Target.Position) < distance;
        }

        public override void OnPlayerPropertiesUpdate(global::Photon.Realtime.Player targetPlayer, Hashtable changedProps)
        {
            if (changedProps.IsMonster())
            {
                // The newly marked monster replaces whatever target the brain held.
                _brain.Target = SceneSingleton<SpawnManager>.Instance.GetCharacter(targetPlayer);
            }
        }
    }
}
