/*
 * True while the bot's mini-game ability reports that it is playing.
 */
using UnityEngine;

namespace ElteVan.Mimicry.Character.AI.Decisions
{
    public class AIDecisionMiniGamePlaying : AIDecision
    {
        public override bool Decide()
        {
            return _brain.Owner.MiniGameAbility.Playing;
        }
    }
}
