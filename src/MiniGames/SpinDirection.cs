/*
 * Spin directions: clockwise, counterclockwise, or Both covering either one.
 */
namespace ElteVan.Mimicry.MiniGames
{
	public enum SpinDirection
	{
		Clockwise,
		CounterClockwise,
		Both
	}
}
