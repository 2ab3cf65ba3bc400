/*
 * Wire-connecting mini game. StartGame shuffles the upper and lower wires and pairs them by
 * position, so each pair shares an id and a colour, and it routes every wire's EndDrag to
 * CheckWire. Releasing a wire close enough to its partner's anchor locks both ends. Once every
 * pair is locked, the game completes, shows the popup and closes. Clear undoes the pairing and the
 * handlers, so a new StartGame builds fresh pairs from id 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using I2.Loc;
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class PlaceEmbryosInHibernators : BaseMiniGame
    {
        /// <summary>
        /// Largest distance between the release point and the partner's anchor that still counts as
        /// a connection.
        /// </summary>
        [SerializeField] private float successMagnitude = 5f;
        [SerializeField] private PlaceEmbryosInHibernatorsView view;
        [SerializeField] private PlaceEmbryosInHibernatorsSound sound;
        [SerializeField] private HibernatorWire[] wiresUp;
        [SerializeField] private HibernatorWire[] wiresDown;
        [SerializeField] private Color[] colors;
        [SerializeField] private MiniGamePopUp popUp;
        [SerializeField] private LocalizedString successLevelString;
        private IMiniGameModel miniGame;
        private Subscriptions subscriptions = new Subscriptions();
        /// <summary>
        /// Keyed by pair id, which is also the Id stored on both wires of the pair.
        /// </summary>
        private Dictionary<int, WiresPair> wiresPairs = new Dictionary<int, WiresPair>();
        private int successCount;
        private bool gameSuccess;

        public override void Reset()
        {
            Clear();
        }

        public override void StopGame()
        {
            Reset();
        }

        public override void StartGame(IMiniGameModel model)
        {
            miniGame = model;
            Clear();
            CollectWires();
        }

        private void CollectWires()
        {
            int id = 0;
            // The loop runs once per upper wire and indexes colors by id, so wiresDown must hold
            // at least as many wires as wiresUp, and colors at least that many entries.
            var upWires = wiresUp.Shuffle().ToList();
            var downWires = wiresDown.Shuffle().ToList();
            while (upWires.Count > 0)
            {
                HibernatorWire up = GetWire(id, ref upWires);
                HibernatorWire down = GetWire(id, ref downWires);

                WiresPair pair = new WiresPair()
                {
                    Id = id,
                    Up = up,
                    Down = down
                };
                
                // Each lambda captures its own wire, so CheckWire knows which end was dragged.
                subscriptions.Add(new HibernatorWiresSubscription(up, x => CheckWire(up, x))).Add(new HibernatorWiresSubscription(down, x => CheckWire(down, x)));
                
                wiresPairs.Add(id, pair);
                id++;
            }
        }

        private HibernatorWire GetWire(int id, ref List<HibernatorWire> shuffled)
        {
            // Takes the head of the shuffled list and removes it, so the next call gets the next
            // wire.
            HibernatorWire wire = shuffled.First();
            shuffled.RemoveAt(0);
            wire.Initialize(id);
            wire.SetColor(colors[id]);
            wire.SetInput(true);
            return wire;
        }

        private void Clear()
        {
            StopAllCoroutines();
            successCount = 0;
            gameSuccess = false;
            // Drops the handlers from the previous round, so a wire does not call CheckWire twice
            // after a restart.
            subscriptions.UnsubscribeAll();
            wiresPairs.Clear();
            popUp.ClearProgress();
            popUp.Hide();
            // Resets every serialized wire, including any that ended up in no pair.
            foreach (var wire in wiresUp.Concat(wiresDown))
            {
                wire.SetWireToStartPoint();
            }
        }

        private void CheckWire(HibernatorWire wire, Vector3 pointerPos)
        {
            if (wiresPairs.TryGetValue(wire.Id, out WiresPair pair))
            {
                // Either end may be dragged, so the target is whichever wire of the pair was not
                // released.
                HibernatorWire match = wire == pair.Up ? pair.Down : pair.Up;
                
                // With the anchor at (100, 200, 0) and the release at (103, 204, 0), the distance
                // is 5, which passes a successMagnitude of 5.
                if ((match.AnchorPoint.position - pointerPos).magnitude <= successMagnitude)
                {
                    wire.SetWireToPoint(match.AnchorPoint.position);
                    // Turning off input on both ends stops further drags from counting the same
                    // pair twice.
                    wire.SetInput(false);
                    match.SetInput(false);
                    SuccessWire();
                }
                else
                {
                    sound.PlayFail();
                    wire.SetWireToStartPoint();
                }
            }
        }

        private void SuccessWire()
        {
            if (gameSuccess)
            {
                return;
            }
            
            successCount++;
            sound.PlaySuccessSegment();
            // With 3 pairs, the third connection reaches the count and starts Complete; after
            // that, gameSuccess makes any later call return at once.
            if (successCount >= wiresPairs.Count)
            {
                gameSuccess = true;
                StartCoroutine(Complete());
            }
        }

        private IEnumerator Complete()
        {
            miniGame.CompleteGame();
            sound.PlayComplete();
            popUp.ClearProgress();
            popUp.SetLocalize(successLevelString);
            sound.PlaySuccess();
            
            yield return popUp.FadeIn();
            yield return popUp.StartCompleteAnimation(true);
            miniGame.CloseGame();
        }

        [Serializable]
        private struct WiresPair
        {
            public int Id;
            public HibernatorWire Up;
            public HibernatorWire Down;
        }
    }
}
