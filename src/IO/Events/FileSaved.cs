/*
 * Event carrying a saved file's key and the exact JSON text written, dispatched after each write.
 */
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.IO.Events
{
    public class FileSaved : IEvent
    {
        public readonly string key;
        public readonly string content;

        public FileSaved(string key, string content)
        {
            this.key = key;
            this.content = content;
        }
    }
}
