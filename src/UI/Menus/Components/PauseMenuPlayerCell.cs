/*
 * View holder for one player row in the pause menu: name and user ID labels, a mute image and
 * button, an add-friend button, and a report button with its label.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus.Components
{
    public class PauseMenuPlayerCell : MonoBehaviour
    {
        public TMP_Text playerNameText;
        public TMP_Text userIdText;

        public Image muteImage;
        public Button muteButton;

        public Button addFriendButton;

        public Button reportButton;
        public TMP_Text reportText;
    }
}
