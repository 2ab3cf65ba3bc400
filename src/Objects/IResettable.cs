/*
 * Single-method contract, Reset, shared by resettable objects such as mini-games.
 */
namespace ElteVan.Mimicry.Objects
{
	public interface IResettable
	{
		void Reset();
	}
}
