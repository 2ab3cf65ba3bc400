/*
 * Asset describing one circuit layout: grid width SizeX, grid height SizeY and the cells to spawn.
 * SaveData overwrites all three together and keeps the given array reference.
 */
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    [CreateAssetMenu(fileName = "СircuitConfig", menuName = "Mimicry/MiniGames/СircuitConfig")]
    public class СircuitConfig : ScriptableObject
    {
        [field: SerializeField] public int SizeX { get; private set; }
        [field: SerializeField] public int SizeY { get; private set; }
        [field: SerializeField] public CellSpawnData[] Cells { get; private set; }

        public void SaveData(int sizeX, int sizeY, CellSpawnData[] cells)
        {
            SizeX = sizeX;
            SizeY = sizeY;
            Cells = cells;
        }
    }
}
