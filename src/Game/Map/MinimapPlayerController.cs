/*
 * Chooses which minimap icon a character shows from three inputs: whether the character belongs to
 * this client, whether its owner is in monster form, and whether the map menu is open. The game
 * mode is also taken into account. Open and close events from the event bus keep a flag up to
 * date, and the subscriptions are released when the object is destroyed.
 */
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.UI.Events;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using Photon.Pun;
using UnityEngine;

namespace ElteVan.Mimicry.Game.Map
{
    public class MinimapPlayerController : MonoBehaviour
    {
        [SerializeField] private GameObject playerIcon;
        [SerializeField] private GameObject enemyIcon;
        [SerializeField] private GameObject monsterIcon;
        
        private readonly Subscriptions subscriptions = new();
        
        private PhotonView photonView;
        private bool mapMenuOpened;
        private bool isMonsterForm;
        
        private void Start()
        {
            // The PhotonView is looked up on a parent, so this component sits below the networked
            // character.
            photonView = GetComponentInParent<PhotonView>();

            subscriptions
                .Add(EventBus.Subscribe((MapMenuOpened args) => mapMenuOpened = true))
                .Add(EventBus.Subscribe((MapMenuClosed args) => mapMenuOpened = false));
        }

        private void Update()
        {
            // A view with no owner is treated as not being in monster form.
            isMonsterForm = photonView.Owner != null && photonView.Owner.IsMonsterForm();
            // The player's own icon is hidden while they are in monster form, unless the map menu
            // is open.
            playerIcon.SetActive(photonView.IsMine && (mapMenuOpened || !isMonsterForm));
            // In Deathmatch, every character that is not the local player gets the enemy icon.
            enemyIcon.SetActive(GameModeObjectsManager.IsDeathmatch && !photonView.IsMine);
            // In Classic mode, monster-form characters show the monster icon, the local player's
            // own included. While the map menu is open the monster icon is hidden, so the local
            // player's own icon takes its place.
            monsterIcon.SetActive(GameModeObjectsManager.IsClassic && isMonsterForm && !mapMenuOpened);
        }
        
        private void OnDestroy() => subscriptions.UnsubscribeAll();
    }
}
