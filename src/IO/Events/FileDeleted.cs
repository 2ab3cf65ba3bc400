/*
 * Event carrying the key of a file whose deletion was requested, existing or not.
 */
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.IO.Events
{
    public class FileDeleted : IEvent
    {
        public readonly string key;

        public FileDeleted(string key)
        {
            this.key = key;
        }
    }
}
