/*
 * Builds the СircuitCell objects for a СircuitConfig under cellsParent, in config order. Each cell
 * is instantiated with its configured rotation, given a Connection built from its sides, then
 * sized and positioned so the grid fits the parent's height.
 */
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class СircuitCellsSpawner : MonoBehaviour
    {
        [SerializeField] private СircuitCell cellPrefab;
        [SerializeField] private RectTransform cellsParent;

        public СircuitCell[] Spawn(СircuitConfig config)
        {
            СircuitCell[] cells = new СircuitCell[config.Cells.Length];

            for (int i = 0; i < config.Cells.Length; i++)
            {
                var position = config.Cells[i].Position;
                var cell = Instantiate(cellPrefab, new Vector3(position.X, position.Y), config.Cells[i].Rotation, cellsParent);

                // Parent width becomes its height times SizeX/SizeY. Every iteration recomputes
                // the same values. Example: SizeX 4, SizeY 2 and height 200 give width 400, slot
                // size 100 and 100-by-100 cells.
                cellsParent.sizeDelta = cellsParent.sizeDelta.ChangeX((float)config.SizeX / config.SizeY * cellsParent.sizeDelta.y);
                var cellRectSize = cellsParent.sizeDelta.x / config.SizeX;

                cell.Initialize(new Connection(config.Cells[i].Connections), config.Cells[i].Sprite, config.Cells[i].Type, position);
                cell.SetGridPosition(cellRectSize);
                cell.SetSizeDelta(Vector2.one * cellsParent.sizeDelta.y / config.SizeY);

                cells[i] = cell;
            }

            return cells;
        }
    }
}
