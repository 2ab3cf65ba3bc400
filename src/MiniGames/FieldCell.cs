/*
 * A single grid tile: a button turns it a quarter turn and raises Rotated, but Start and Finish
 * tiles never turn. Its type selects a sprite and a set of open sides from the serialized
 * CellImage entries. SetCellData sizes it from the field dimensions, and SetCellPosition snaps it
 * to the centre of a grid square. GetCellArrayPosition maps that snapped position back to column
 * and row. In play mode Awake records the starting rotation and type, which Reset restores.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.MiniGames
{
    [ExecuteInEditMode]
    public class FieldCell : MonoBehaviour
    {
        public event Action<FieldCell> Rotated;
        
        [SerializeField] private CellType cellType;
        [SerializeField] private CellImage[] cellImages;

        [SerializeField] private Button button;
        [SerializeField] private Image image;

        private float fieldSizeX;
        private float fieldSizeY;
        private float fieldSizeCanvasFactor;
        private float maxFieldPosX;
        private float maxFieldPosY;
        private float cellSize;
        private Vector2 currentPos;
        private Vector2[] currentDirs;
        private Vector2 currentArrayPos;
        
        private Quaternion startRotation;
        private CellType startCellType;

        /// <summary>
        /// The first entry whose CellType matches the tile's type supplies both its sprite and its
        /// open sides.
        /// </summary>
        [Serializable]
        private class CellImage
        {
            public CellType CellType;
            public Sprite Image;
            public CellDirections Directions;
        }

        /// <summary>
        /// Bit flags, so one entry can open several sides at once.
        /// </summary>
        [Flags]
        public enum CellDirections
        {
            Up = 0x0001,
            Down = 0x0002,
            Right = 0x0004,
            Left = 0x0008,
        }

        public enum CellType
        {
            Simple,
            Angle,
            Start,
            Finish,
            FinishFinal,
        }

        public CellType CurrentCellType => cellType;
        private RectTransform rectTransform => transform as RectTransform;
        
        private void Awake()
        {
            if (Application.isPlaying == false)
                return;
            
            startRotation = rectTransform.rotation;
            startCellType = cellType;
        }
        
        private void OnEnable()
        {
            button.onClick.AddListener(CellClicked);
        }

        private void OnDisable()
        {
            // RemoveAllListeners drops every listener added by script to this button, not only
            // CellClicked.
            button.onClick.RemoveAllListeners();
        }
        
        public void Reset()
        {
            if (Application.isPlaying == false)
                return;
            
            rectTransform.rotation = startRotation;
            
            SetCellType(startCellType);
        }

        /// <summary>
        /// Falls back to Down when no entry matches the type. It also refreshes currentDirs with
        /// the sides as vectors in the current orientation.
        /// </summary>
        public CellDirections GetCellDirections()
        {
            foreach (CellImage cellImage in cellImages)
            {
                if (cellImage.CellType == cellType)
                {
                    currentDirs = GetCellCurrentDir(this, cellImage.Directions);
                    return cellImage.Directions;
                }
            }
            
            return CellDirections.Down;
        }
        
        private Vector2[] GetCellCurrentDir(FieldCell fieldCell, CellDirections cellDirections)
        {
            var currentVector = new System.Collections.Generic.List<Vector2>();
            if ((cellDirections & CellDirections.Up) != 0)
                currentVector.Add(fieldCell.transform.up);
            if ((cellDirections & CellDirections.Down) != 0)
                currentVector.Add(-fieldCell.transform.up);
            if ((cellDirections & CellDirections.Left) != 0)
                currentVector.Add(-fieldCell.transform.right);
            if ((cellDirections & CellDirections.Right) != 0)
                currentVector.Add(fieldCell.transform.right);

            return currentVector.ToArray();
        }

        /// <summary>
        /// Snaps to the centre of the square the anchor lies in. With cellSize 50, x = 130 gives
        /// 130 - 30 + 25 = 125. y = -130 gives -130 + 30 - 25 = -125, since C# % keeps the sign.
        /// Results are clamped to the first and last centres.
        /// </summary>
        public void SetCellPosition()
        {
            float modX = rectTransform.anchoredPosition.x % cellSize;
            float modY = rectTransform.anchoredPosition.y % cellSize;
            
            float posX = Mathf.Clamp(rectTransform.anchoredPosition.x - modX 
                                                                      + cellSize / 2,
                                      cellSize / 2, 
                                      maxFieldPosX);
            
            float posY = Mathf.Clamp(rectTransform.anchoredPosition.y - modY 
                                                                      - cellSize / 2,
                                      -maxFieldPosY, 
                                      -cellSize / 2);

            currentPos = new Vector2(posX, posY);
            rectTransform.anchoredPosition = currentPos;
        }

        /// <summary>
        /// Integer division of the snapped centre. With cellSize 50, (125, -125) gives column 2,
        /// row 2, because rows count downward from y = 0.
        /// </summary>
        public Vector2 GetCellArrayPosition()
        {
            int posX = ((int)rectTransform.anchoredPosition.x / (int)cellSize);
            int posY = ((int)Mathf.Abs(rectTransform.anchoredPosition.y) / (int)cellSize);

            currentArrayPos = new Vector2(posX, posY);
            return currentArrayPos;
        }

        public void SetCellData(float fieldSizeDataX, float fieldSizeDataY, 
                                float fieldSizeCanvasFactorData)
        {
            fieldSizeX = fieldSizeDataX;
            fieldSizeY = fieldSizeDataY;
            fieldSizeCanvasFactor = fieldSizeCanvasFactorData;
            
            // fieldSizeX cancels out, so cellSize is always half the canvas factor; 100 gives 50.
            cellSize = fieldSizeX * fieldSizeCanvasFactor / (fieldSizeX * 2);
            
            // fieldSizeX is half the column count, so this is the centre of the last column. Four
            // columns of 50 give 200 - 25 = 175.
            maxFieldPosX = cellSize * fieldSizeX * 2 - cellSize / 2;
            maxFieldPosY = cellSize * fieldSizeY * 2 - cellSize / 2;

            rectTransform.sizeDelta = new Vector2(fieldSizeCanvasFactor / 2, fieldSizeCanvasFactor / 2);
        }

        public void SetCellData(float fieldSizeDataX,
                                float fieldSizeDataY, 
                                float fieldSizeCanvasFactorData,
                                Vector2 position)
        {
            SetCellData(fieldSizeDataX, fieldSizeDataY, fieldSizeCanvasFactorData);
            rectTransform.anchoredPosition = position;
            SetCellPosition();
        }

        public void RotateCell(int count)
        {
            if(cellType == CellType.Finish || cellType == CellType.Start)
                return;
            
            // Adds the quarter turns to the rounded angle and drops any remainder below a multiple
            // of 90. For example, z = 89.6 rounds to 90 and with count 1 gives 180. 270 with count
            // 1 gives 360.
            float angle = Mathf.Round(rectTransform.eulerAngles.z) + 90 * count - (Mathf.Round(rectTransform.eulerAngles.z) + 90 * count) % 90;
            Debug.Log("rectTransform.eulerAngles.z = " + Mathf.Round(rectTransform.eulerAngles.z).ToString() + ", new z = " + angle.ToString());
            rectTransform.rotation = Quaternion.Euler(new Vector3(rectTransform.eulerAngles.x, rectTransform.eulerAngles.y, angle));
        }
        
        public void SetCellType(CellType value)
        {
            cellType = value;
            SetImage(cellType);
        }

        private void CellClicked()
        {
            // Start and Finish tiles neither turn nor raise Rotated.
            if(cellType == CellType.Finish || cellType == CellType.Start)
                return;

            RotateCell(count: 1);
            Rotated?.Invoke(this);
        }

        /// <summary>
        /// Only the first matching entry is used. With no match, the current sprite stays.
        /// </summary>
        private void SetImage(CellType cellType)
        {
            foreach (CellImage cellImage in cellImages)
            {
                if (cellImage.CellType == cellType)
                {
                    image.sprite = cellImage.Image;
                    break;
                }
            }
        }
    }
}
