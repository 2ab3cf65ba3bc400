/*
 * Contract for an analytics backend that logs named events with parameters, and named property
 * values.
 */
namespace ElteVan.Mimicry.Analytics
{
	public interface IAnalyticsProvider
	{
		void LogEvent(string name, params Parameter[] parameters);

		void LogProperty(string name, object value);
	}
}
