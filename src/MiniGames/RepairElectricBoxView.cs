/*
 * Empty MonoBehaviour component that declares no fields or methods.
 */
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class RepairElectricBoxView : MonoBehaviour
    {
        
    }
}
