/*
 * Fills one text field with a localized end-of-round message. The message is either a death
 * message chosen by how the local character died or a fixed escape message. Hiding the screen
 * after a countdown comes from ScreenBase.
 */
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Photon;
using I2.Loc;
using Photon.Realtime;
using TMPro;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Game.Screens
{
    public class EndRoundScreen : ScreenBase
    {
        [SerializeField]
        private TextMeshProUGUI message;
        [SerializeField]
        private LocalizedString deathTextHuman;
        [SerializeField]
        private LocalizedString deathTextMonster;
        [SerializeField]
        private LocalizedString deathTextSuicide;
        [SerializeField]
        private LocalizedString deathTextExecute;
        [SerializeField]
        private LocalizedString escaped;

        public void ShowDeathMessage(SpawnedCharacter character)
        {
            SpawnedCharacter killer = character.Killer;
            if (killer == null)
            {
                // With no killer, IsExecuted chooses between the execute text, formatted with the
                // inspector's nickname, and the suicide text.
                message.text = character.Player.IsExecuted(out Player inspectorPlayer)
                    ? string.Format(deathTextExecute.ToString(), inspectorPlayer.NickName)
                    : deathTextSuicide.ToString();
            }
            else
            {
                // A killer gets the generic monster text only if it is a monster and is in monster
                // form. A monster in human form is named through the human text, formatted with
                // its nickname.
                if (killer.IsMonster() && killer.IsMonsterForm())
                {
                    message.text = deathTextMonster.ToString();
                }
                else
                {
                    message.text = string.Format(deathTextHuman.ToString(), killer.NickName);
                }
            }
        }
        public void ShowEscapedMessage()
        {
            message.text = escaped.ToString();
        }
    }
}
