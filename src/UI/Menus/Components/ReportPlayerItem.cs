/*
 * Holds the UI references for one player entry in a report list, together with the character it
 * stands for.
 */
using ElteVan.Mimicry.Game.Spawn;
using TMPro;
using UnityEngine.UI;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Menus.Components {
	public class ReportPlayerItem : MonoBehaviour
	{
		public TMP_Text playerNameText;
		public Button selectButton;
		
		public SpawnedCharacter character;
	}
}
