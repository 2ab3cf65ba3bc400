/*
 * Keeps a TextMeshPro label showing a player name, driven by two events. One is the local name
 * change that PlayerInfo dispatches. The other is a camera switch, which shows the nickname of the
 * character switched to. Whichever event fires last sets the text.
 */
using ElteVan.Mimicry.Character.Events;
using ElteVan.Mimicry.UI.Events;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using TMPro;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Game.Character
{
    public class PlayerName : MonoBehaviour
    {
        private readonly Subscriptions subscriptions = new Subscriptions();
        private TextMeshProUGUI textMesh;

        private void Awake()
        {
            // Requires a TextMeshProUGUI on the same object.
            textMesh = GetComponent<TextMeshProUGUI>();
            
            subscriptions
                .Add(EventBus.Subscribe<PlayerNameChanged>( (PlayerNameChanged args) =>
                {
                    UpdateName( args.currentName );
                } ))
                
                .Add(EventBus.Subscribe<CameraSwitched>((CameraSwitched args) =>
                {
                    UpdateName( args.character.Info.NickName );
                } ));
        }

        private void UpdateName( string playerName )
        {
            textMesh.text = playerName;
        }

        private void OnDestroy()
        {
            subscriptions.UnsubscribeAll();
        }
    }
}
