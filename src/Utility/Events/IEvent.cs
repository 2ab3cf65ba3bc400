namespace ElteVan.Mimicry.Utility.Events
{
    /// <summary>
    /// Marks a class as an event that the EventBus carries.
    /// </summary>
    public interface IEvent
    {
    }
}
