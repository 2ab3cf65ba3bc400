/*
 * Runs a mini-game in which the player drags a glass over drifting cells and holds it over each
 * infected one until a timed scan detects it. Glass trigger events fill cellsInGlass, and the
 * first active cell that enters while no scan runs starts the Timer coroutine. Timer drives the
 * cell's saturation through the progress view, then deactivates and counts the cell.
 * CompleteScaning then moves on to the next cell in the glass or hides the scan view, and
 * completes and closes the game once every infected cell is counted. A scanned cell that leaves
 * the glass either cancels the scan or switches it to another cell.
 */
using System.Collections;
using System.Collections.Generic;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;


namespace ElteVan.Mimicry.MiniGames
{
    public class SearchingGame : BaseMiniGame
    {
        [SerializeField] private SearchingGameView view;
        [SerializeField] private SearchingGlass glass;
        [SerializeField] private SearchingGameAnimation animations;
        [SerializeField] private SearchingGameSound sound;
        [SerializeField] private Transform startGlassPosition;

        [SerializeField] private Canvas canvas;
        [SerializeField] private RectTransform spawnArea;

        [Header("Final animation")]
        [SerializeField] private I2.Loc.LocalizedString completeTerm;

        [SerializeField] private InfectedCell[] infectedCells;
        [SerializeField] private OrganicCell[] cells;
        [SerializeField] private float timeToDetect;

        /// <summary>
        /// Active infected cells under the glass, in entry order; the first entry is the next one
        /// scanned.
        /// </summary>
        private List<InfectedCell> cellsInGlass = new List<InfectedCell>();

        private IMiniGameModel miniGame;
        private InfectedCell currentDetectionCell;
        private Coroutine timerRoutine;

        private int detectedCounter;
        /// <summary>
        /// True while a scan runs and until its completion animation ends, so cells that enter in
        /// that time only queue.
        /// </summary>
        private bool detecting;

        private void OnEnable()
        {
            glass.OnCellEnter += CellEnter;
            glass.OnCellExit += CellExit;
        }

        private void OnDisable()
        {
            glass.OnCellEnter -= CellEnter;
            glass.OnCellExit -= CellExit;
        }

        public override void Reset()
        {
            StopGame();
            ResetCoroutines();
        }

        public override void StopGame()
        {
            glass.SetUpdating(false);
            view.ToDefault();
            StopAllCoroutines();

            foreach (OrganicCell cell in cells)
            {
                cell.SetUpdating(false);
            }

            OnGameStoped();
        }

        public override void StartGame(IMiniGameModel model)
        {
            miniGame = model;

            detecting = false;
            detectedCounter = 0;
            currentDetectionCell = null;
            cellsInGlass.Clear();

            view.ToDefault();
            view.SetCounter(0, infectedCells.Length);

            glass.SetPosition(startGlassPosition.position);
            glass.SetUpdating(true);

            SetActiveCells(true);
            SetUpdatingCells(true);

            ResetCoroutines();
            OnGameStarted();
        }

        /// <summary>
        /// Hooks that do nothing here and are left for subclasses; OnTimerStoped runs both after a
        /// finished scan and when a scan is cancelled.
        /// </summary>
        protected virtual void OnGameStarted() { }
        protected virtual void OnGameStoped() { }
        protected virtual void OnTimerStarted() { }
        protected virtual void OnTimerStoped() { }

        private void CellEnter(InfectedCell cell)
        {
            // Inactive, already detected cells are ignored, and the Contains check keeps a cell
            // from being queued twice.
            if (cell.Active && !cellsInGlass.Contains(cell))
            {
                cellsInGlass.Add(cell);

                if (!detecting)
                {
                    StartTimer(cell);
                }
            }
        }

        private void CellExit(InfectedCell cell)
        {
            // The cell is removed first, so the count below reflects only the cells still inside.
            cellsInGlass.Remove(cell);

            if (cell.Active && currentDetectionCell == cell)
            {
                // Stop timer
                if (cellsInGlass.Count == 0)
                {
                    StopScaning();
                }
                else
                {
                    ScaningNextCell();
                }
            }
        }

        private void StopScaning()
        {
            CoroutineUtils.StopCoroutine(ref timerRoutine, this);
            OnTimerStoped();
            animations.StopScaning();

            detecting = false;
            // The abandoned cell goes back to saturation 0, the value an active cell starts with.
            currentDetectionCell?.SetSaturation(0f);
            currentDetectionCell = null;
        }

        private void ScaningNextCell()
        {
            currentDetectionCell?.SetSaturation(0f);
            // Takes the earliest-entered cell still in the glass.
            currentDetectionCell = cellsInGlass[0];
            StartTimer(currentDetectionCell);
        }

        private void SetActiveCells(bool active)
        {
            foreach (InfectedCell cell in infectedCells)
            {
                cell.SetActive(active);
            }
        }

        private void SetUpdatingCells(bool updating)
        {
            foreach (OrganicCell cell in cells)
            {
                cell.SetUpdating(updating);
                // Each drifting cell is also moved to a point from spawnArea.GetRandomPosition on
                // every start.
                cell.transform.position = spawnArea.GetRandomPosition(canvas);
            }
        }

        private void StartTimer(InfectedCell cell)
        {
            // Only one scan timer runs at a time; any earlier timer is stopped before the new one
            // starts.
            CoroutineUtils.StopCoroutine(ref timerRoutine, this);

            animations.ShowView();
            timerRoutine = StartCoroutine(Timer(cell));
        }

        private void ResetCoroutines()
        {
            StopAllCoroutines();
            animations.StopAll();
        }

        private void IncrementCounter(InfectedCell cell)
        {
            detectedCounter++;
            view.SetCounter(detectedCounter, infectedCells.Length);
            sound.PlayCellDetected();

            // detectedCounter - 1 picks the collection slot, so the first detected cell flies to
            // slot 0.
            animations.StartGrab(cell, detectedCounter - 1);
            StartCoroutine(CompleteScaning());
        }

        private IEnumerator CompleteScaning()
        {
            yield return view.StartCompleteAnimation(true);

            detecting = false;
            if (cellsInGlass.Count > 0)
            {
                ScaningNextCell();
            }
            else
            {
                animations.StopScaning();
            }

            if (detectedCounter == infectedCells.Length)
            {
                miniGame.CompleteGame();
                sound.PlayComplete();

                yield return view.ExitAnimation(completeTerm);
                miniGame.CloseGame();
            }
        }

        private IEnumerator Timer(InfectedCell cell)
        {
            currentDetectionCell = cell;
            detecting = true;
            OnTimerStarted();
            yield return view.StartProgress(cell.SetSaturation, timeToDetect);
            OnTimerStoped();

            // The cell is deactivated before it is counted, which hides it and stops it moving, so
            // CellEnter will not queue it again.
            cell.SetActive(false);
            cellsInGlass.Remove(cell);
            currentDetectionCell = null;

            IncrementCounter(cell);
        }
    }
}
