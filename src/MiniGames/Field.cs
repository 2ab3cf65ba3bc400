/*
 * Holds a grid of rotatable FieldCell tiles and raises FieldConnected when a rotation completes a
 * linked path from the Start cell to a Finish cell. BuildField sizes the panel and its tiled
 * background from the grid size and passes size data to every cell. InitField then files each cell
 * into a 2D array by its snapped position and gives it a random quarter-turn rotation. Links come
 * from each cell's open sides, turned into vectors by its current transform and matched against
 * facing neighbours. The class also runs in edit mode, and Reset does nothing outside play mode.
 */
using System;
using System.Collections.Generic;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.MiniGames
{
    [ExecuteInEditMode]
    public class Field : MonoBehaviour
    {
        public event Action<Field> FieldConnected;

        [SerializeField] private FieldCell fieldCellObj;
        [SerializeField] private СircuitSound sound;
        [SerializeField] private RawImage fieldImage;
        [SerializeField] private RectTransform rectTransform;
        /// <summary>
        /// Panel units per two cells: each cell is half this value wide, so 100 gives 50-unit
        /// cells.
        /// </summary>
        [SerializeField]
        [Min(value: 0)] private float sizeCanvasFactor = 100;

        [SerializeField]
        [Min(value: 1)] private int currentFieldSizeX;
        [SerializeField]
        [Min(value: 1)] private int currentFieldSizeY;
        /// <summary>
        /// Order matters: the first Start cell found is used, and SetCellsData keeps the last
        /// Finish cell found.
        /// </summary>
        [SerializeField] private FieldCell[] fieldCells;

        /// <summary>
        /// Filled only by InitField. Neighbour lookups index it, so InitField has to run before
        /// rotations are checked.
        /// </summary>
        private FieldCell[,] fieldArray = null;
        private float modSizeX;
        private float modSizeY;
        private FieldCell finishFieldCell;

        private Subscriptions subscriptions = new Subscriptions();

        private void OnEnable()
        {
            // Registers OnCellRotate for the serialized cells. OnDisable releases it through
            // UnsubscribeAll.
            subscriptions.Add(new FieldCellsSubscription(fieldCells, OnCellRotate));
        }

        private void OnDisable()
        {
            subscriptions.UnsubscribeAll();
        }

        public void Reset()
        {
            if (Application.isPlaying == false)
                return;
            
            foreach (FieldCell fieldCell in fieldCells)
            {
                fieldCell.Reset();
            }
            
            // Cells go back to their start rotation and type, then the field stays hidden until
            // InitField shows it again.
            gameObject.SetActive(value: false);
        }
        
        public void InitField()
        {
            gameObject.SetActive(value: true);
            SetCellsData();
            fieldArray = new FieldCell[currentFieldSizeX, currentFieldSizeY];
            foreach (FieldCell fieldCell in fieldCells)
            {
                Vector2 arrayPos = fieldCell.GetCellArrayPosition();
                fieldArray[(int)arrayPos.x, (int)arrayPos.y] = fieldCell;
                // The int overload of Random.Range excludes the upper bound, giving 0 to 3 quarter
                // turns. RotateCell raises no Rotated event and leaves Start and Finish cells
                // unturned.
                fieldCell.RotateCell(count: UnityEngine.Random.Range(minInclusive: 0, 4));
            }
        }

        public void BuildField()
        {
            // Example: a 4 by 3 grid with factor 100 gives sizeDelta (200, 150) and uvRect (0, 0,
            // 4, 3), so the background texture repeats once per cell.
            modSizeX = (float) currentFieldSizeX / 2f;
            modSizeY = (float) currentFieldSizeY / 2f;
            
            rectTransform.sizeDelta = new Vector2(modSizeX * sizeCanvasFactor, modSizeY * sizeCanvasFactor);
            fieldImage.uvRect = new Rect(0, 0, modSizeX * 2, modSizeY * 2);

            SetCellsData();
        }

        public void BuildField(int sizeX, int sizeY)
        {
            currentFieldSizeX = sizeX;
            currentFieldSizeY = sizeY;
            BuildField();
        }

        /// <summary>
        /// Needs SetCellsData, called by InitField or BuildField, to have found a Finish cell
        /// first.
        /// </summary>
        public void SetFinishFinal()
        {
            finishFieldCell.SetCellType(FieldCell.CellType.FinishFinal);
        }

        private void SetCellsData()
        {
            modSizeX = (float) currentFieldSizeX / 2f;
            modSizeY = (float) currentFieldSizeY / 2f;
            
            foreach (FieldCell fieldCell in fieldCells)
            {
                if(fieldCell.CurrentCellType == FieldCell.CellType.Finish)
                    finishFieldCell = fieldCell;
                
                fieldCell.SetCellData(modSizeX, modSizeY, sizeCanvasFactor);
            }
        }

        private void OnCellRotate(FieldCell fieldCell)
        {
            sound.PlayRotateElement();
            FieldCell.CellDirections dir = fieldCell.GetCellDirections();

            // The quick neighbour check on the turned cell comes first. The full walk from Start
            // runs only when that check passes.
            if(IsCellConnected(fieldCell) && IsFieldConnected())
                FieldConnected?.Invoke(obj: this);
        }

        private bool IsCellConnected(FieldCell fieldCell)
        {
            List<FieldCell> checkList = GetCheckList(fieldCell);
            foreach (FieldCell child in checkList)
            {
                if (IsCellsConnected(fieldCell, child))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Walks from the Start cell, always stepping to a connected neighbour other than the one
        /// just left. A branch takes the first match in direction order, and a loop that never
        /// reaches Finish stops once every (previous, current) pair could have been visited.
        /// </summary>
        private bool IsFieldConnected()
        {
            FieldCell startCell = null;
            foreach (FieldCell fieldCell in fieldCells)
            {
                if (fieldCell.CurrentCellType == FieldCell.CellType.Start)
                {
                    startCell = fieldCell;
                    break;
                }
            }
            
            FieldCell current;
            
            if (TryGetConnectedCell(startCell, out FieldCell firstNextCell) == false)
                return false;

            FieldCell previous = startCell;
            current = firstNextCell;

            // Each cell has at most four neighbours, so there are at most four steps per cell
            // before a (previous, current) pair repeats and the walk is cycling.
            for (int step = 0; step < fieldCells.Length * 4; step++)
            {
                if (TryGetNextCell(previous, current, out FieldCell fieldCell) == false)
                    break;
                
                if(fieldCell && fieldCell.CurrentCellType == FieldCell.CellType.Finish)
                    return true;
                
                previous = current;
                current = fieldCell;
            }
            
            return false;
        }

        /// <summary>
        /// Two cells link when one of cell1's open-side vectors points opposite one of cell2's,
        /// within float.Epsilon of 180 degrees. Stepping from cell2 along its vector must also land
        /// on cell1.
        /// </summary>
        private bool IsCellsConnected(FieldCell fieldCell1, FieldCell fieldCell2)
        {
            Vector2[] fieldCell1CurrentDir = GetCellCurrentDir(fieldCell1);
            Vector2[] fieldCell2CurrentDir = GetCellCurrentDir(fieldCell2);
            
            Vector2 fieldCell1Pos = fieldCell1.GetCellArrayPosition();
            Vector2 fieldCell2Pos = fieldCell2.GetCellArrayPosition();
            fieldCell1Pos = new Vector2((int)fieldCell1Pos.x, (int)fieldCell1Pos.y);
            fieldCell2Pos = new Vector2((int)fieldCell2Pos.x, (int)fieldCell2Pos.y);

            foreach (Vector2 v1 in fieldCell1CurrentDir)
            {
                foreach (Vector2 v2 in fieldCell2CurrentDir)
                {
                    Debug.Log("fieldCell1.CurrentCellType1  " + fieldCell1.CurrentCellType.ToString() + " - " + Mathf.Abs(Vector2.Angle(v1, v2) - 180).ToString());
                    if (Mathf.Abs(Vector2.Angle(v1, v2) - 180) <= float.Epsilon)
                    {
                        // Array rows grow downward while transform up is +y, hence the minus on y.
                        // A cell at (2,1) opening up reaches (2,0).
                        if(new Vector2(fieldCell2Pos.x + v2.x, fieldCell2Pos.y - v2.y) == fieldCell1Pos)
                            return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the first linked neighbour, checked in the Up, Down, Left, Right order of the
        /// side vectors.
        /// </summary>
        private bool TryGetConnectedCell(FieldCell current, out FieldCell fieldCell)
        {
            List<FieldCell> checkList = GetCheckList(current);
            foreach (FieldCell child in checkList)
            {
                if (IsCellsConnected(current, child))
                {
                    fieldCell = child;
                    return true;
                }
            }

            fieldCell = null;
            return false;
        }
        
        /// <summary>
        /// Collects every linked neighbour and returns true when at least one was found.
        /// </summary>
        private bool TryGetConnectedCells(FieldCell current, out FieldCell[] fieldCells)
        {
            fieldCells = null;
            bool check = false;

            List<FieldCell> checkedList = new List<FieldCell>();
            List<FieldCell> checkList = GetCheckList(current);
            foreach (FieldCell child in checkList)
            {
                if (IsCellsConnected(current, child))
                {
                    checkedList.Add(child);
                    check = true;
                }
            }

            fieldCells = checkedList.ToArray();
            return check;
        }

        /// <summary>
        /// Reads the cell one step along each open side. Steps that fall outside the grid or reach
        /// an empty array slot are skipped.
        /// </summary>
        private List<FieldCell> GetCheckList(FieldCell current)
        {
            List<FieldCell> checkList = new List<FieldCell>();
            Vector2 currentArrayPos = current.GetCellArrayPosition();
            Vector2[] currentDirs = GetCellCurrentDir(current);
            foreach (Vector2 v in currentDirs)
            {
                int x = (int)currentArrayPos.x + (int)v.x;
                int y = (int)currentArrayPos.y - (int)v.y;
                if (x >= 0 && x < currentFieldSizeX
                    && y >= 0 && y < currentFieldSizeY
                    && fieldArray[x, y])
                {
                    checkList.Add(fieldArray[x, y]);
                }
            }

            return checkList;
        }

        /// <summary>
        /// Open sides become world-space vectors of the cell's transform, so turning the cell turns
        /// its openings with it.
        /// </summary>
        private Vector2[] GetCellCurrentDir(FieldCell fieldCell)
        {
            FieldCell.CellDirections currentDir = fieldCell.GetCellDirections();
            List<Vector2> currentVector = new List<Vector2>();
            if ((currentDir & FieldCell.CellDirections.Up) != 0)
                currentVector.Add(fieldCell.transform.up);
            if ((currentDir & FieldCell.CellDirections.Down) != 0)
                currentVector.Add(-fieldCell.transform.up);
            if ((currentDir & FieldCell.CellDirections.Left) != 0)
                currentVector.Add(-fieldCell.transform.right);
            if ((currentDir & FieldCell.CellDirections.Right) != 0)
                currentVector.Add(fieldCell.transform.right);

            return currentVector.ToArray();
        }
        
        /// <summary>
        /// Picks the first linked neighbour other than the cell just left. It returns false at a
        /// dead end, where nothing else is linked.
        /// </summary>
        private bool TryGetNextCell(FieldCell previous, FieldCell current, out FieldCell nextCell)
        {
            nextCell = null;
            
            if (TryGetConnectedCells(current, out FieldCell[] nextCells) == false)
                return false;

            foreach (FieldCell cell in nextCells)
            {
                if (cell != previous)
                {
                    nextCell = cell;
                    return true;
                }
            }

            return false;
        }
    }
}
