/*
 * Builds the deathmatch kill feed from bus events. In deathmatch mode, Awake subscribes two
 * handlers, and each one instantiates a message prefab under this transform, moves it to the front
 * of the child order, fills it and activates it. Kill entries show both nicknames, colored by
 * whether each belongs to the local player, plus an icon. Suicide entries show only the event's
 * text. In other modes nothing subscribes and the panel stays empty, and OnDestroy drops the
 * subscriptions.
 */
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.UI.Events;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Game.Messages
{
    public class DeathmatchPanel : MonoBehaviour
    {
        [SerializeField] private KillSpecialMessageInfo killMessagePrefab;
        [SerializeField] private KillSpecialMessageInfo suicideMessagePrefab;
        [SerializeField] private Sprite monsterIcon;
        [SerializeField] private Color youNickColor;
        [SerializeField] private Color enemyNickColor;

        private readonly Subscriptions subscriptions = new Subscriptions();

        private void Awake()
        {
            // The mode is checked once here, so a mode change after Awake neither adds nor removes
            // the handlers.
            if (!GameModeObjectsManager.IsDeathmatch)
            {
                return;
            }

            subscriptions.Add(EventBus.Subscribe<SpecialMessageShown>(ShowMessage))
                         .Add(EventBus.Subscribe<KillMessageDeathmatchShown>(ShowKillMessage));
        }

        private void ShowMessage(SpecialMessageShown args)
        {
            // Other special message types add nothing to this panel.
            if (args.type != SpecialMessageType.Suicide)
                return;

            var message = Instantiate(suicideMessagePrefab, transform);
            // Making the entry the first sibling puts the newest entry before older ones in the
            // child order.
            message.transform.SetAsFirstSibling();
            message.SetMessage("", args.message, null);
            message.gameObject.SetActive(true);
        }

        private void ShowKillMessage(KillMessageDeathmatchShown args)
        {
            var message = Instantiate(killMessagePrefab, transform);
            message.transform.SetAsFirstSibling();

            // A killer in monster form gets the monster icon in place of the icon carried by the
            // event.
            message.SetMessage(args.killer.NickName,
                               args.victim.NickName,
                               args.killer.IsMonsterForm() ? monsterIcon : args.icon);
            message.SetKillerColor(args.killer.IsLocalPlayer ? youNickColor : enemyNickColor);
            message.SetVictimColor(args.victim.IsLocalPlayer ? youNickColor : enemyNickColor);
            message.gameObject.SetActive(true);
        }

        private void OnDestroy()
        {
            subscriptions.UnsubscribeAll();
        }
    }
}
