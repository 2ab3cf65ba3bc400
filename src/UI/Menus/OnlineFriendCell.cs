/*
 * Holds references to one friend row's widgets so other code can fill them in; the class has no
 * behaviour of its own.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus 
{
	public class OnlineFriendCell : MonoBehaviour {
		public GameObject onlineIndicator;
	
		public TMP_Text playerNameText;
		public Button joinButton;
		public Button giftButton;

		public TMP_Text invitedText;
		public TMP_Text alreadyJoinedText;
	}
}
