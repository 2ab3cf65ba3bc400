/*
 * Names the sound effects: big and small button clicks, and a notification sound.
 */
namespace ElteVan.Mimicry.Audio
{
	public enum Sound
	{
		ButtonBig,
		ButtonSmall,
		Notification
	}
}
