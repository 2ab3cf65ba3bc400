/*
 * Keeps the spawned cells in a grid indexed by X then Y and works out which cells are connected.
 * Initialize sizes the grid from the config, places every cell and gives each cell other than
 * Start and Finish a random starting turn. ClearWeights marks every cell unreached (-1).
 * MarkNeighbors then floods depth-first from a start through adjacent cells whose facing sides
 * match, raising weights as it goes, so a finish with weight above -1 has been reached.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.MiniGames
{
    public class СircuitField : MonoBehaviour
    {
        [SerializeField] private RawImage backgound;

        private СircuitCell[,] field;
        private int rows;
        private int cols;

        public void Initialize(СircuitConfig config, СircuitCell[] spawnedCells)
        {
            rows = config.SizeX;
            cols = config.SizeY;

            // The uv rect spans rows by cols, so a repeating background texture tiles once per
            // grid slot.
            backgound.uvRect = new Rect(0f, 0f, rows, cols);

            field = new СircuitCell[rows, cols];

            SetCellsWeights(spawnedCells);
        }

        public void MarkNeighbors(СircuitCell neighbor)
        {
            // The flood stops at a Finish and does not continue past it.
            if (neighbor.Type == СircuitCellType.Finish)
                return;

            List<СircuitCell> newNeighbors = new List<СircuitCell>();

            // Neighbours are weighted before the recursion, so each is visited once and loops in
            // the circuit cannot cycle.
            if (TryGetNeighbor(neighbor, newNeighbors))
            {
                foreach (var n in newNeighbors)
                {
                    MarkNeighbors(n);
                }
            }
        }

        public void ClearWeights()
        {
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                {
                    // Empty slots hold null and are skipped.
                    field[i, j]?.ClearWeight();
                }
            }
        }

        private bool TryGetNeighbor(СircuitCell cell, List<СircuitCell> neighbors)
        {
            if (cell == null)
                return false;

            var position = cell.Position;
            var isChanged = false;

            for (int i = -1; i < 2; i++)
            {
                for (int j = -1; j < 2; j++)
                {
                    // This check and the next leave only the four orthogonal offsets, skipping
                    // diagonals and the cell itself.
                    if (Mathf.Abs(i) == 1 && Mathf.Abs(j) == 1)
                        continue;

                    if (i == 0 && j == 0)
                        continue;

                    // Offsets that fall outside the grid are ignored, for example left of X 0.
                    if (IsClamped())
                    {
                        var neighbor = field[position.X + i, position.Y + j];

                        // The neighbour must exist, still be unreached, and have a side facing a
                        // side of this cell.
                        if (neighbor != null && ValidCell() && Connected())
                        {
                            // Both cells gain weight, so the neighbour leaves the -1 state and
                            // cannot be added again.
                            cell.IncreaseWeight();
                            neighbor.IncreaseWeight();
                            neighbors.Add(neighbor);

                            isChanged = true;
                        }

                        bool ValidCell()
                        {
                            return neighbor.Weight == -1;
                        }

                        bool Connected()
                        {
                            return cell.ConnectDirectionOpposite(neighbor);
                        }
                    }

                    bool IsClamped()
                    {
                        return position.X + i >= 0 && position.X + i < rows &&
                               position.Y + j >= 0 && position.Y + j < cols;
                    }
                }
            }

            return isChanged;
        }

        private void SetCellsWeights(СircuitCell[] cells)
        {
            foreach (var cell in cells)
            {
                // A position outside SizeX by SizeY throws IndexOutOfRangeException here. When two
                // cells share a slot, the later one stays in the grid.
                field[cell.PositionX, cell.PositionY] = cell;

                if (cell.Type != СircuitCellType.Start && cell.Type != СircuitCellType.Finish)
                {
                    // Applies between zero and three quarter turns, because integer Random.Range
                    // excludes 4.
                    for (int i = 0; i < Random.Range(0, 4); i++)
                    {
                        cell.Rotate();
                    }
                }
            }
        }
    }
}
