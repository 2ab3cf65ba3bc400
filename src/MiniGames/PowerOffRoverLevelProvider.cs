/*
 * Part prefab exposing the clamp spawn points that PowerOffRoverLevel collects.
 */
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class PowerOffRoverLevelProvider : MonoBehaviour
    {
        public ClampButtonSpawn[] SpawnPoints;
    }
}
