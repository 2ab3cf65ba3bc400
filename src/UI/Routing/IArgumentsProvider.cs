using System.Collections.Generic;

namespace ElteVan.Mimicry.UI.Routing
{
    /// <summary>
    /// Используется для передачи аргументов между экранами.
    /// </summary>
    public interface IArgumentsProvider
    {
        Dictionary<string, object> Arguments { get; set; }
    }

    public interface IBeforeActivate
    {
        /// <summary>
        /// Receives the active flag, so one method serves both activation and deactivation.
        /// </summary>
        System.Threading.Tasks.Task OnBeforeActivateAsync(bool active);
    }
}
