/*
 * Empty view component referenced by the wire game; it holds no logic.
 */
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class PlaceEmbryosInHibernatorsView : MonoBehaviour
    {
    }
}
