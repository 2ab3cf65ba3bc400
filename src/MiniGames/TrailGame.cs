/*
 * Trail game logic: the player drags a circle from a start point, leaving a line that bends at
 * each default node touched. View events drive everything. Drag start opens the line, and dragging
 * moves the circle and the line's tip. Touching a new default node pins the tip there and lights
 * the node, and a finish node completes and closes the game. Touching an obstacle, or ending the
 * drag while the game is still playing, is game over: the board resets and input is re-enabled for
 * another try.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class TrailGame : BaseMiniGame
    {
        [SerializeField] private TrailGameView view;
        [SerializeField] private Line line;
        [SerializeField] private Transform startPosition;
        [SerializeField] private TrailNode[] nodes;

        private List<TrailNode> touchedNodes = new();
        private IMiniGameModel miniGame;
        private bool gameOver = false;

        private void Awake()
        {
            DeactivateNodes();
        }

        private void OnEnable()
        {
            view.OnDragStarted += StartDragging;
            view.OnDragEnded += EndDragging;
            view.OnDragging += Dragging;
            view.OnNodeTouched += TouchNode;
            view.OnObstacleTouched += GameOver;
        }
        private void OnDisable()
        {
            view.OnDragStarted -= StartDragging;
            view.OnDragEnded -= EndDragging;
            view.OnDragging -= Dragging;
            view.OnNodeTouched -= TouchNode;
            view.OnObstacleTouched -= GameOver;
        }

        public override void Reset()
        {
            view.ToDefault();
            view.SetUpdating(false);

            view.SetPosition(startPosition.position);
            
            line.Clear();
            touchedNodes.Clear();

            DeactivateNodes();
        }

        public override void StopGame()
        {
            Reset();
        }

        public override void StartGame(IMiniGameModel model)
        {
            miniGame = model;
            view.SetUpdating(true);
            
            view.SetPosition(startPosition.position);
        }

        private void StartDragging(Vector3 worldPosition)
        { 
            gameOver = false;

            // Two corners are added: the first stays as the fixed start, and the second is the tip
            // that Dragging moves.
            line.AddCorner(worldPosition);
            line.AddCorner(worldPosition);
        }
        private void EndDragging(Vector3 worldPosition)
        {
            if (miniGame.Playing)
                GameOver();
        }
        private void Dragging(Vector3 worldPosition)
        {
           // After game over, moves are ignored until the next drag start clears the flag.
           if (!gameOver)
            {
                view.SetPosition(worldPosition);
                line.UpdateLast(worldPosition);
            }
        }
        private void TouchNode(TrailNode node)
        {
            if (node.Type == TrailNodeType.Default)
            {
                // touchedNodes stops a node from adding a second corner.
                if (!touchedNodes.Contains(node))
                {
                    touchedNodes.Add(node);
                    // Pins the current tip at the node, then adds a new tip there that keeps
                    // following the drag.
                    line.UpdateLast(node.transform.position);
                    line.AddCorner(node.transform.position);
                    node.SetActive(true);
                }
            }
            else if (node.Type == TrailNodeType.Finish)
            {
                // The finish works no matter how many default nodes were touched.
                miniGame.CompleteGame();
                miniGame.CloseGame();
            }
        }

        private void GameOver()
        {
            gameOver = true;
            Reset();
            // Reset turned input off, so it is turned back on to let a fresh drag start.
            view.SetUpdating(true);
        }

        private void DeactivateNodes()
        {
            foreach (var node in nodes)
            {
                node.SetActive(false);
            }
        }
    }
}
