/*
 * Runs the circuit-closing mini-game. StartGame picks a random СircuitConfig, spawns its cells,
 * sorts out the Start and Finish cells and lets СircuitField scramble the rest. Each click on any
 * other cell rotates it a quarter turn, clears all weights, floods outward from the starts and
 * relights the finish lamps. When every finish is reached, further clicks are locked and a
 * completion sequence runs that reports to the model and then closes it. Clear runs before each
 * new layout because it destroys the old cells, stops that sequence and drops the old click
 * subscriptions.
 */
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class CloseCircuit : BaseMiniGame
    {
        /// <summary>
        /// Seconds, in scaled time, between the transformer sound and the complete sound in
        /// Complete.
        /// </summary>
        [SerializeField] private float exitTime = 0.25f;

        [SerializeField] private MiniGamePopUp popUp;
        [SerializeField] private СircuitSound sound;
        [SerializeField] private СircuitField field;
        [SerializeField] private СircuitCellsSpawner spawner;
        [SerializeField] private СircuitConfig[] configs;
        [SerializeField] private Sprite greenLamp;
        [SerializeField] private Sprite redLamp;
        [SerializeField] private LocalizedString success;

        private Subscriptions subscriptions = new Subscriptions();
        private IMiniGameModel miniGame;
        private List<СircuitCell> starts = new List<СircuitCell>();
        private List<СircuitCell> finishes = new List<СircuitCell>();
        private СircuitCell[] cells;
        /// <summary>
        /// Set once every finish lights up. It blocks further rotations and a second Complete run
        /// until Clear resets it.
        /// </summary>
        private bool completed;

        private void OnDestroy()
        {
            subscriptions.UnsubscribeAll();
        }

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

            var config = configs.Random();
            cells = spawner.Spawn(config);

            foreach (var cell in cells)
            {
                // Each foreach iteration has its own cell variable, so every handler rotates the
                // cell it was made for. The handlers are kept in subscriptions, which Clear and
                // OnDestroy empty with UnsubscribeAll.
                subscriptions.Add(new СircuitSubscription(cell, () => CellClicked(cell)));

                if (cell.Type == СircuitCellType.Start)
                    starts.Add(cell);
                else if (cell.Type == СircuitCellType.Finish)
                    finishes.Add(cell);
            }

            // Initialize also gives non-terminal cells a random starting rotation, so it must
            // follow spawning. Finish lamps are not evaluated until the first click.
            field.Initialize(config, cells);
        }

        private void Clear()
        {
            ClearCells();
            completed = false;
            StopAllCoroutines();
            popUp.Hide();

            subscriptions.UnsubscribeAll();
        }

        private void CellClicked(СircuitCell cell)
        {
            // Start and Finish cells keep their orientation.
            if (completed || cell.Type == СircuitCellType.Start || cell.Type == СircuitCellType.Finish)
                return;

            cell.Rotate();
            sound.PlayRotateElement();
            // Reachability is rebuilt from scratch after the rotation, before TryClosing reads the
            // finish weights.
            MarkNeighbors();

            if (TryClosing())
            {
                completed = true;
                StartCoroutine(Complete());
            }
        }

        /// <summary>
        /// A finish weight other than -1 means the flood reached it and its lamp turns green. Every
        /// lamp is updated even after one fails. The result is true only if no finish is unreached,
        /// which also makes it true when there are no finishes.
        /// </summary>
        private bool TryClosing()
        {
            var isComplete = true;

            foreach (var finish in finishes)
            {
                if (finish.Weight != -1)
                {
                    finish.SetSprite(greenLamp);
                }
                else
                {
                    finish.SetSprite(redLamp);

                    if (isComplete)
                        isComplete = false;
                }
            }

            return isComplete;
        }

        private void MarkNeighbors()
        {
            field.ClearWeights();

            foreach (var start in starts)
            {
                if (start.Weight == -1)
                    field.MarkNeighbors(start);
            }
        }

        /// <summary>
        /// Finish lamps go back to red before the lists are emptied and the cells destroyed.
        /// Setting cells to null makes a repeat call skip the destroy loop.
        /// </summary>
        private void ClearCells()
        {
            if (finishes != null)
            {
                foreach (var finish in finishes)
                {
                    finish.SetSprite(redLamp);
                }
            }

            starts.Clear();
            finishes.Clear();

            if (cells != null)
            {
                foreach (var cell in cells)
                {
                    Destroy(cell.gameObject);
                }

                cells = null;
            }
        }

        /// <summary>
        /// StopAllCoroutines in Clear cuts this sequence short if the game is stopped or restarted
        /// partway through.
        /// </summary>
        private IEnumerator Complete()
        {
            popUp.ClearProgress();
            popUp.SetLocalize(success);

            // Completion is reported before the sounds and popup play. CloseGame runs only after
            // the complete animation finishes.
            miniGame.CompleteGame();
            sound.PlayTransformer();

            yield return new WaitForSeconds(exitTime);

            sound.PlayComplete();

            yield return popUp.FadeIn();
            yield return popUp.StartCompleteAnimation(true);

            miniGame.CloseGame();
        }
    }
}
