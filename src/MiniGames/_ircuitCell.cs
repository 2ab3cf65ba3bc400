/*
 * A clickable grid cell of the circuit game. Initialize sets its Connection, type, grid slot and
 * sprite. Rotate turns the logical sides and the visible transform together so they stay in step.
 * Weight is the flood mark used by СircuitField: ClearWeight sets it to -1 for unreached, and each
 * new link adds one. ConnectDirectionOpposite compares this cell's sides with another cell's
 * across their position offset.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.MiniGames
{
    public class СircuitCell : MonoBehaviour
    {
        [SerializeField] private RectTransform rectTransform;
        [SerializeField] private Button button;

        private Connection connection;

        public event Action OnClicked;

        [field: SerializeField] public СircuitCellType Type { get; private set; }
        [field: SerializeField] public CellGridPosition Position { get; private set; }
        /// <summary>
        /// -1 means not yet reached in the current flood; any higher value means reached.
        /// </summary>
        [field: SerializeField] public int Weight { get; private set; }

        public int PositionX => Position.X;
        public int PositionY => Position.Y;

        private void OnEnable()
        {
            button.onClick.AddListener(Click);
        }

        private void OnDisable()
        {
            button.onClick.RemoveListener(Click);
        }

        public void Initialize(Connection initConnection, Sprite sprite, СircuitCellType type, CellGridPosition position)
        {
            connection = initConnection;
            Type = type;
            Position = position;

            button.image.sprite = sprite;
        }

        public void SetSprite(Sprite sprite)
        {
            button.image.sprite = sprite;
        }

        public void Rotate()
        {
            connection.Rotate();

            // A -90 degree turn about Z matches one RotateRight step of every side.
            transform.Rotate(new Vector3(0, 0, -90));
        }

        public void IncreaseWeight()
        {
            Weight++;
        }

        public void ClearWeight()
        {
            Weight = -1;
        }

        public bool ConnectDirectionOpposite(СircuitCell anotherCell)
        {
            // The offset is this cell minus the other, the form Connection expects.
            var delta = Position - anotherCell.Position;

            return connection.ConnectDirectionOpposite(anotherCell.connection, delta);
        }

        public void SetGridPosition(float cellSize)
        {
            // Puts the anchor at the centre of the cell's slot. Example: with cellSize 100, slot
            // (2,0) gives (250, 50).
            rectTransform.anchoredPosition = new Vector2(
                PositionX * cellSize + cellSize / 2, 
                PositionY * cellSize + cellSize / 2);
        }

        public void SetSizeDelta(Vector2 size)
        {
            rectTransform.sizeDelta = size;
        }

        private void Click()
        {
            OnClicked?.Invoke();
        }
    }
}
