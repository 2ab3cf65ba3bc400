/*
 * A scene-wide entry point for raising UI messages. Each method only wraps its arguments in an
 * event and dispatches it on the event bus; the panels subscribed to that event type decide how to
 * show it. The two serialized colours supply the default message colour and a success colour that
 * callers can read.
 */
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.UI.Events;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Game.Messages
{
    public class MessageManager : SceneSingleton<MessageManager>
    {
        [SerializeField]
        private Color defaultColor;
        [SerializeField]
        private Color successColor;

        public Color SuccessColor
        {
            get
            {
                return successColor;
            }
        }

        public void ShowCommonMessage(string term)
        {
            // Forwards to the colour overload with the default colour.
            ShowCommonMessage(term, defaultColor);
        }

        public void ShowCommonMessage(string term, int count)
        {
            // The only overload that carries a count, and it always uses the default colour.
            EventBus.Dispatch(new CommonMessageShown(term, count, defaultColor));
        }

        public void ShowCommonMessage(string term, Color color)
        {
            EventBus.Dispatch(new CommonMessageShown(term, color));
        }

        public void ShowKillMessage(string killer, string victim, Sprite weaponIcon)
        {
            // Both MainMessagePanel and SpecialMessageController (in classic mode) subscribe to
            // this event, so one call can produce a feed entry and a banner.
            EventBus.Dispatch(new KillMessageShown(killer, victim, weaponIcon));
        }

        public void ShowKillMessageDeathmatch(SpawnedCharacter killer, SpawnedCharacter victim, Sprite weaponIcon)
        {
            EventBus.Dispatch(new KillMessageDeathmatchShown(killer, victim, weaponIcon));
        }

        /// <summary>
        /// A null message leaves the banner's own text, since SpecialMessageController only sets
        /// non-empty text.
        /// </summary>
        public void ShowSpecialMessage(SpecialMessageType type, string message = null)
        {
            EventBus.Dispatch(new SpecialMessageShown(type, message));
        }

        public void ShowExecutionMessage(string executioner, string victim)
        {
            EventBus.Dispatch(new ExecutionMessageShown(executioner, victim));
        }
    }
}
