/*
 * ScriptableObject asset, created from the Mimicry/Task Info menu, describing a task: localized
 * text for finding the item and completing the task, the take and done messages, the inventory
 * item definition used, and its mini-game marker.
 */
using ElteVan.Mimicry.MiniGames;
using I2.Loc;
using Opsive.Shared.Inventory;
using UnityEngine;

namespace ElteVan.Mimicry.Game.Tasks
{

    [CreateAssetMenu(menuName = "Mimicry/Task Info", fileName = "Task")]
    public class TaskInfo : ScriptableObject
    {

        public LocalizedString pickupDescription; // "How to find item"
        public LocalizedString activateDescription; // "How to complete the task"
        public LocalizedString takeMessage;
        public LocalizedString doneMessage;
        public ItemDefinitionBase itemUsed;
        public MiniGameMarker gameType;

    }

}
