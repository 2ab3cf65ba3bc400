/*
 * Input UI modes: hidden, gameplay, mini-game, end of round, and aid kit treatment.
 */
namespace ElteVan.Mimicry.UI.Input.State
{
	public enum StateUI
	{
		Hide,
		Game,
		MiniGame,
		EndRound,
		AidKitTreatment
	}
}
