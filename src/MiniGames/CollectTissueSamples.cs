/*
 * Runs a search game in which a magnifying glass is moved over cells, and keeping an infected cell
 * inside the glass for timeToDetect detects it. The glass raises enter and exit events. Active
 * infected cells inside the glass are queued in cellsInGlass, and only one is scanned at a time,
 * tracked by currentDetectionCell and detecting. The Timer coroutine drives the view's progress,
 * which also sets the cell's saturation. When the timer ends, the cell is deactivated and counted,
 * and after the counter animation the next queued cell is scanned. Once every infected cell has
 * been detected, the game completes, shows the exit pop-up and closes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using I2.Loc;

using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Extensions;

namespace ElteVan.Mimicry.MiniGames
{
    public class CollectTissueSamples : BaseMiniGame
    {
        [SerializeField] private CollectTissueSamplesView view;
        [SerializeField] private CollectTissueSamplesSound sound;
        [SerializeField] private CollectTissueSamplesAnimation animations;

        [SerializeField] private SearchingGlass glass;
        [SerializeField] private Transform startGlassPosition;
        [SerializeField] private Canvas canvas;
        [SerializeField] private RectTransform spawnArea;
        [SerializeField] private LocalizedString completeTerm;
        [SerializeField] private InfectedCell[] infectedCells;
        [SerializeField] private OrganicCell[] cells;
        [SerializeField] private RectTransform[] positionsAreas;
        [SerializeField] private float timeToDetect;

        private IMiniGameModel miniGame;
        /// <summary>
        /// Active infected cells inside the glass, in the order they entered; index 0 is scanned
        /// next.
        /// </summary>
        private List<InfectedCell> cellsInGlass = new List<InfectedCell>();
        private InfectedCell currentDetectionCell;
        /// <summary>
        /// Handle to the running Timer, so StartTimer and StopScaning can cancel the current scan.
        /// </summary>
        private Coroutine timerRoutine;
        private int detectedCounter;
        /// <summary>
        /// True from the start of Timer until StopScaning runs or the counter animation in
        /// CompleteScaning ends. While it is true, entering cells only join the queue.
        /// </summary>
        private bool detecting;

        /// <summary>
        /// Subscribing here and unsubscribing in OnDisable keeps the handlers from being added
        /// twice across disable and enable.
        /// </summary>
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
            // StopGame only stops this object's coroutines; ResetCoroutines also stops those of
            // the animation component.
            ResetCoroutines();
        }

        public override void StopGame()
        {
            sound.ToDefault();
            glass.SetUpdating(false);
            view.ToDefault();
            StopAllCoroutines();
            foreach (var cell in cells)
            {
                cell.SetUpdating(false);
            }
        }

        public override void StartGame(IMiniGameModel model)
        {
            miniGame = model;
            detecting = false;

            detectedCounter = 0;
            currentDetectionCell = null;
            cellsInGlass.Clear();

            view.ToDefault();
            view.SetCounter(0);
            glass.SetPosition(startGlassPosition.position);

            glass.SetUpdating(true);
            SetActiveCells(true);
            SetUpdatingCells(true);
            ResetCoroutines();
            sound.ToDefault();

            // SetUpdatingCells has already scattered the organic cells in spawnArea; RandomCells
            // then moves each one into a random positionsAreas region, so these are the final
            // positions.
            RandomCells();
        }

        private void CellEnter(InfectedCell cell)
        {
            // Cells that are already detected, and cells already queued, are ignored.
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
            // Removed before the checks below, so ScaningNextCell cannot pick the cell that just
            // left.
            cellsInGlass.Remove(cell);

            // Exits of cells that are not being scanned only take them out of the queue.
            if (cell.Active && currentDetectionCell == cell)
            {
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
            sound.StopTimer();
            CoroutineUtils.StopCoroutine(ref timerRoutine, this);
            animations.StopScaning();
            detecting = false;
            // Saturation goes back to 0, so a cell whose scan was cut short loses its partial
            // progress.
            currentDetectionCell?.SetSaturation(0);
            currentDetectionCell = null;
        }

        private void ScaningNextCell()
        {
            currentDetectionCell?.SetSaturation(0);
            currentDetectionCell = cellsInGlass[0];
            StartTimer(currentDetectionCell);
        }

        private void SetActiveCells(bool active)
        {
            foreach (var cell in infectedCells)
            {
                cell.SetActive(active);
            }
        }

        private void SetUpdatingCells(bool updating)
        {
            foreach (var cell in cells)
            {
                cell.SetUpdating(updating);
                cell.transform.position = spawnArea.GetRandomPosition(canvas);
            }
        }

        private void StartTimer(InfectedCell cell)
        {
            // Any running timer is stopped first, so only one Timer runs at a time.
            CoroutineUtils.StopCoroutine(ref timerRoutine, this);
            animations.ShowView();
            timerRoutine = StartCoroutine(Timer(cell));
        }

        private void ResetCoroutines()
        {
            StopAllCoroutines();
            animations.StopAll();
        }

        private void IncrementCounter()
        {
            detectedCounter++;
            view.SetCounter(detectedCounter);
            sound.PlayCellDetected();
            // Not stored in timerRoutine, so StopScaning does not cancel the counter animation or
            // the completion check.
            StartCoroutine(CompleteScaning());
        }

        private void RandomCells()
        {
            foreach (var cell in cells)
            {
                // The integer overload of Random.Range excludes its upper bound, so any index from
                // 0 to Length - 1 can be picked.
                var area = positionsAreas[Random.Range(0, positionsAreas.Length)];
                Vector3 region = area.GetRandomPosition(canvas);

                cell.transform.position = region;
            }
        }

        private IEnumerator CompleteScaning()
        {
            yield return view.StartCompleteAnimation(true);
            // detecting stays true until this point, so cells that enter during the counter
            // animation wait in the queue.
            detecting = false;

            if (cellsInGlass.Count > 0)
            {
                ScaningNextCell();
            }
            else
            {
                animations.StopScaning();
            }

            // With 3 infected cells, the third detection completes the game.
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
            sound.PlayTimer();
            // The progress callback is the cell's SetSaturation, so the cell's saturation follows
            // the progress over timeToDetect.
            yield return view.StartProgress(cell.SetSaturation, timeToDetect);

            cell.SetActive(false);
            // Removing the detected cell keeps it from being scanned again. Its later exit event
            // is ignored because the cell is no longer active.
            cellsInGlass.Remove(cell);
            currentDetectionCell = null;
            sound.StopTimer();
            IncrementCounter();
        }

    }
}
