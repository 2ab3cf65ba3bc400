/*
 * Writes analytics calls to the game log instead of a backend. An event is logged as its name plus
 * space-separated name=value pairs, and a property as one name=value string.
 */
using System.Linq;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Extensions;

namespace ElteVan.Mimicry.Analytics
{
    public class LoggerAnalyticsProvider : IAnalyticsProvider
    {
        private static readonly Logger logger = Logger.Create<LoggerAnalyticsProvider>();

        public void LogEvent(string name, params Parameter[] parameters)
        {
            // Each pair is formatted as name=value before the project's ToString extension joins
            // the pairs with a space.
            var str = parameters
                .Select(parameter => $"{parameter.name}={parameter.value}")
                .ToString(" ");

            logger.Log(name, str);
        }

        public void LogProperty(string name, object value)
        {
            logger.Log($"{name}={value}");
        }
    }
}
