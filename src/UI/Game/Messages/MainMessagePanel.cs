/*
 * A feed panel that stacks main messages and kill messages as children and fades a set of
 * background images with them. Every new message cancels any background fade and restores full
 * background alpha. Each message reports when it starts hiding, and once none is left unhidden the
 * background fades over that message's hide duration. Subscriptions are made in Awake and released
 * by the base class on destroy.
 */
using ElteVan.Mimicry.UI.Events;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Extensions;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Game.Messages
{
    public class MainMessagePanel : MessagePanelBase
    {
        [SerializeField]
        private KillMessageInfo killMessagePrefab;
        [SerializeField]
        private Image[] backgroundImages;

        /// <summary>
        /// Authored alpha of each background image, indexed like backgroundImages and used as the
        /// full-visibility value.
        /// </summary>
        private float[] imagesAlphaChannel;

        /// <summary>
        /// Messages added that have not started hiding yet.
        /// </summary>
        private int shownMessageCount;

        protected override void Awake()
        {
            imagesAlphaChannel = new float[backgroundImages.Length];

            for (var i = 0; i < backgroundImages.Length; i++)
            {
                // Captured before base.Awake and the subscriptions, so every fade scales from the
                // authored alphas.
                imagesAlphaChannel[i] = backgroundImages[i].color.a;
            }

            base.Awake();

            subscriptions
                .Add(EventBus.Subscribe<MainMessageShown>(UpdateMessages))
                .Add(EventBus.Subscribe<KillMessageShown>(UpdateMessages));
        }

        private void OnDisable()
        {
            SetAlphaChannel(0);
            // The messages destroy themselves on disable without starting to hide.
            shownMessageCount = 0;
        }

        private void UpdateMessages(MainMessageShown args)
        {
            // Stops a running background fade so the new message appears on a fully visible
            // background.
            StopAllCoroutines();
            SetAlphaChannel(1);

            shownMessageCount++;
            // Subscribing after Instantiate is in time, because the message waits showTime in a
            // coroutine before it raises onHideStarted.
            AddMessage(args.term, args.color).onHideStarted += MessageHideStarted;
        }

        private void UpdateMessages(KillMessageShown args)
        {
            StopAllCoroutines();
            SetAlphaChannel(1);

            AddKillMessage(args.killer, args.victim, args.icon);
        }

        private void AddKillMessage(string killer, string victim, Sprite icon)
        {
            var messageInfo = Instantiate(killMessagePrefab, gameObject.transform);
            messageInfo.SetMessage(killer, victim, icon);
            shownMessageCount++;
            messageInfo.onHideStarted += MessageHideStarted;
        }

        /// <summary>
        /// Fades the background only when every remaining message is hiding; messages that are
        /// already fading do not hold it back.
        /// </summary>
        private void MessageHideStarted(float hideDuration)
        {
            if (--shownMessageCount == 0)
            {
                // Example: three messages are shown and start hiding one by one, so the count goes
                // 3, 2, 1, 0; only the third brings it to 0 and starts the fade.
                StartCoroutine(HideDelayed(hideDuration));
            }
        }

        private IEnumerator HideDelayed(float hideDuration)
        {
            var counter = 0f;

            while (counter < hideDuration)
            {
                counter += Time.deltaTime;
                // Example: with hideDuration 0.5 and 0.1 s frames, the multiplier steps through
                // 0.8, 0.6, 0.4 and so on.
                SetAlphaChannel(1 - counter / hideDuration);
                yield return null;
            }

            // Pins alpha at exactly 0, since the last step can overshoot below zero; it also
            // covers a zero duration, where the loop never runs.
            SetAlphaChannel(0);
        }

        private void SetAlphaChannel(float alphaValue)
        {
            for (var i = 0; i < backgroundImages.Length; i++)
            {
                backgroundImages[i].color = backgroundImages[i].color.SetAlphaChannel(alphaValue * imagesAlphaChannel[i]);
            }
        }

        /// <summary>
        /// This empty override keeps the base Awake and Reset from destroying the panel's children.
        /// </summary>
        protected override void Clear()
        {
        }
    }
}
