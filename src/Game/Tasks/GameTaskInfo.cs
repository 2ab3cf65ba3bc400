/*
 * Serializable definition of a task type: its name, localized descriptions and messages for
 * pickup, apply and completion, and the location names for pickup and apply.
 */
using I2.Loc;
using System;

namespace ElteVan.Mimicry.Game.Tasks
{

    [Serializable]
    public class GameTaskInfo
    {

        public string name;
        public LocalizedString pickupDescription;
        public LocalizedString applyDescription;
        public LocalizedString completedDescription;
        public LocalizedString takeMessage;
        public LocalizedString doneMessage;
        public string[] pickupLocations;
        public string[] applyLocations;

    }

}
