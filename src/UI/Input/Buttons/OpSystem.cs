/*
 * Two mobile operating systems, Android and IOS; Android is the zero default.
 */
namespace ElteVan.Mimicry.UI.Input.Buttons
{
	public enum OpSystem
	{
		Android,
		IOS
	}
}
