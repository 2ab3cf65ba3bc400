/*
 * Immutable event carrying the two nick names exactly as passed in; the readonly fields are set
 * once by the constructor.
 */
using ElteVan.Mimicry.Utility.Events;

namespace ElteVan.Mimicry.UI.Events
{
    /// <summary>An execution banner with both nick names.</summary>
    public class ExecutionMessageShown : IEvent
    {
        public readonly string executioner;
        public readonly string victim;

        public ExecutionMessageShown(string executioner, string victim)
        {
            this.executioner = executioner;
            this.victim = victim;
        }
    }
}
