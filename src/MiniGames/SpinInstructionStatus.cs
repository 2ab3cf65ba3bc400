/*
 * Outcome of a spin instruction: Performed, Completed or Failed.
 */
namespace ElteVan.Mimicry.MiniGames
{
	public enum SpinInstructionStatus
	{
		Performed,
		Completed,
		Failed
	}
}
