/*
 * Holds Photon event code bytes; MonsterIdle uses code 1.
 */
namespace ElteVan.Mimicry.Photon
{
	public class PhotonEventID
	{
		public const byte MonsterIdle = 1;
	}
}
