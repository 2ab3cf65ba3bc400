/*
 * Event carrying the key of a file rewritten from raw bytes that decoded successfully.
 */
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.IO.Events
{
    public class FileRestored : IEvent
    {
        public readonly string key;

        public FileRestored(string key)
        {
            this.key = key;
        }
    }
}
