/*
 * Log severities rising from Trace to Error, with Off last at value 4.
 */
namespace ElteVan.Mimicry.Utility
{
	public enum LogLevel
	{
		Trace,
		Info,
		Warn,
		Error,
		Off
	}
}
