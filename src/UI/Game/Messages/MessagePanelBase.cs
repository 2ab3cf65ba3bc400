/*
 * A base for message panels that spawns message entries from a prefab as children and clears them
 * in Awake and on Reset. It also holds an event subscription list that is released when the panel
 * is destroyed. Subclasses override Clear to change what clearing removes.
 */
using ElteVan.Mimicry.Objects;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Game.Messages
{
    public class MessagePanelBase : MonoBehaviour, IResettable
    {
        [SerializeField]
        protected MessageInfo messageInfoPrefab;

        protected readonly Subscriptions subscriptions = new Subscriptions();

        protected virtual void Awake()
        {
            // Clear is virtual, so a subclass override runs here too.
            Clear();
        }

        protected MessageInfo AddMessage(string term, Color color)
        {
            return AddMessage(term, 0, color);
        }

        protected MessageInfo AddMessage(string term, int count, Color color)
        {
            var messageInfo = Instantiate(messageInfoPrefab, gameObject.transform);
            messageInfo.Term = term;
            messageInfo.Color = color;

            // A count of zero means no count, so the text is not run through the Count formatting.
            if (count > 0)
            {
                messageInfo.Count = count;
            }

            return messageInfo;
        }

        protected virtual void Clear()
        {
            gameObject.DestroyChildren();
        }

        protected int GetMessageCount()
        {
            return gameObject.GetComponentsInChildren<MessageInfo>().Length;
        }

        private void OnDestroy()
        {
            // Released on destroy rather than on disable, so subscriptions made in Awake survive
            // the panel being disabled.
            subscriptions.UnsubscribeAll();
        }

        public void Reset()
        {
            Clear();
        }
    }
}
