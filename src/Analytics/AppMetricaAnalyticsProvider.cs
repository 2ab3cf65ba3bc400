/*
 * Sends analytics to AppMetrica: event parameters are packed into one JSON object string, and
 * properties become app environment values.
 */
using System.Linq;
using ElteVan.Mimicry.Utility;
using Io.AppMetrica;
using Newtonsoft.Json;

namespace ElteVan.Mimicry.Analytics
{
    public class AppMetricaAnalyticsProvider : IAnalyticsProvider
    {
        public void LogEvent(string name, params Parameter[] parameters)
        {
            // ToDictionary throws if two parameters share a name. With no parameters, the event is
            // reported without attributes; item_value=5, for example, is sent as {"item_value":5}.
            var dict = parameters.ToDictionary(pair => pair.name, pair => pair.value);
            if (dict.Any())
            {
                AppMetrica.ReportEvent(name,  JsonConvert.SerializeObject(dict));
            }
            else
            {
                AppMetrica.ReportEvent(name);
            }
        }

        public void LogProperty(string name, object value)
        {
            // A null value throws here.
            AppMetrica.PutAppEnvironmentValue(name, value.ToString());
        }
    }
}
