/*
 * Event payload carrying one read-only bot id, set when the event is constructed.
 */
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.Game.Spawn.Events
{
    public class BotEnteredRoom : IEvent
    {
        public readonly string botId;
    
        public BotEnteredRoom(string botId)
        {
            this.botId = botId;
        }
    }
}
