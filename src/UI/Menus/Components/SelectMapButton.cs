/*
 * On enable, sets the mode label to the term for the saved game mode. Default and any unmatched
 * mode use the classic term.
 */
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.User.Settings;
using I2.Loc;
using UnityEngine.UI;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Menus.Components {
	public class SelectMapButton : MonoBehaviour
	{
		public Button button;
		public Localize titleText;
		public Localize gameModeText;
		public Image coverImage;

		public LocalizedString classicModeTerm; 
		public LocalizedString deathmatchModeTerm;
		
		private void OnEnable()
		{
			gameModeText.Term = SettingsManager.Instance.GameMode switch
			{
				GameMode.Default => classicModeTerm.mTerm,
				GameMode.Deathmatch => deathmatchModeTerm.mTerm,
				_ => classicModeTerm.mTerm
			};
		}
	}
}
