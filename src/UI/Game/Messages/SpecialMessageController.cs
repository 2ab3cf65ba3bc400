/*
 * Shows at most one special banner at a time, chosen from the configured banners by type. Only in
 * classic mode does it subscribe to special, kill and execution message events. Each handler hides
 * all banners, fills in the chosen one and activates it; the banner then fades and deactivates
 * itself. Enabling the controller hides every banner.
 */
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.UI.Events;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using System.Linq;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Game.Messages
{
    public class SpecialMessageController : MonoBehaviour
    {
        [SerializeField]
        private SpecialMessageInfo[] messages;

        private readonly Subscriptions subscriptions = new Subscriptions();

        private void Awake()
        {
            // Checked once in Awake; in other modes no events are handled.
            if (GameModeObjectsManager.IsClassic)
            {
                subscriptions
                    .Add(EventBus.Subscribe<SpecialMessageShown>(ShowMessage))
                    .Add(EventBus.Subscribe<KillMessageShown>(ShowKillMessage))
                    .Add(EventBus.Subscribe<ExecutionMessageShown>(ShowExecutionMessage));
            }
        }

        private void OnEnable()
        {
            HideAll();
        }

        private void ShowMessage(SpecialMessageShown args)
        {
            var currentMessage = messages.SingleOrDefault(x => x.Type == args.type);

            if (currentMessage != null)
            {
                // Deactivating before reactivating also stops a banner already on screen, so
                // showing the same type again restarts its timer and fade from full alpha.
                HideAll();

                // A null or empty message keeps the banner's existing text.
                if (!string.IsNullOrEmpty(args.message))
                {
                    currentMessage.SetMessage(args.message);
                }

                currentMessage.gameObject.SetActive(true);
            }
        }

        private void ShowKillMessage(KillMessageShown args)
        {
            // The KillByGun banner must be a KillSpecialMessageInfo, or the cast below throws.
            var currentMessage = messages.SingleOrDefault(x => x.Type == SpecialMessageType.KillByGun);

            if (currentMessage != null)
            {
                HideAll();
                ((KillSpecialMessageInfo)currentMessage).SetMessage(args.killer, args.victim, args.icon);
                currentMessage.gameObject.SetActive(true);
            }

        }
        private void ShowExecutionMessage(ExecutionMessageShown args)
        {
            // Likewise, the Execution banner must be an ExecutionSpecialMessageInfo.
            var currentMessage = messages.SingleOrDefault(x => x.Type == SpecialMessageType.Execution);

            if (currentMessage != null)
            {
                HideAll();
                ((ExecutionSpecialMessageInfo)currentMessage).SetMessage(args.executioner, args.victim);
                currentMessage.gameObject.SetActive(true);
            }

        }

        private void HideAll()
        {
            messages.ForEach(x => x.gameObject.SetActive(false));
        }

        private void OnDestroy()
        {
            subscriptions.UnsubscribeAll();
        }
    }
}
