/*
 * A fixed pool of cells in one row, handed out in array order and all released together.
 */
using UnityEngine;

namespace ElteVan.Mimicry.UI.Menus.Components
{
	public class ShopItemRow : MonoBehaviour
	{
		[SerializeField] private ShopItemCell[] cells;
		
		private int usedCount;

		private void Awake()
		{
			foreach (var cell in cells)
				cell.gameObject.SetActive(false);
		}

		/// <summary>
		/// usedCount is the index of the next free cell. With 4 cells, the fifth call returns false
		/// and a null cell.
		/// </summary>
		public bool TryGetFreeCell(out ShopItemCell cell)
		{
			if (usedCount < cells.Length)
			{
				cell = cells[usedCount];
				cell.gameObject.SetActive(true);
				usedCount++;
				
				return true;
			}
			
			cell = default;
			return false;
		}
		
		/// <summary>
		/// The checks skip cells that were already destroyed, for example during teardown.
		/// </summary>
		public void FreeCells()
		{
			foreach (var cell in cells)
				if (cell && cell.gameObject) 
					cell.gameObject.SetActive(false);

			usedCount = 0;
		}
	}
}
