/*
 * Event payload with one read-only bot id, set in its constructor.
 */
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.Game.Spawn.Events
{
    public class BotLeftRoom : IEvent
    {
        public readonly string botId;
    
        public BotLeftRoom(string botId)
        {
            this.botId = botId;
        }
    }
}
