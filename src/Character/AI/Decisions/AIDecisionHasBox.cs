/*
 * True while the bot's item controller reports that it holds any task item.
 */
using UnityEngine;

namespace ElteVan.Mimicry.Character.AI.Decisions
{
    public class AIDecisionHasBox : AIDecision
    {
        private ItemController _itemController;

        public override void Initialization()
        {
            _itemController = _brain.Owner.ItemController;

            base.Initialization();
        }

        public override bool Decide()
        {
            return _itemController.HasAnyTaskItem();
        }
    }
}
