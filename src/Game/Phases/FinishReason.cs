/*
 * Lists why a round ended; Unknown comes last, at value 5, not zero.
 */
namespace ElteVan.Mimicry.Game.Phases
{
	public enum FinishReason
	{
		MonstersDead,
		HumansDead,
		HumansHatchEscaped,
		HumansGateEscaped,
		SabotageCompleted,
		Unknown
	}
}
