/*
 * Empty MonoBehaviour component with no fields or methods.
 */
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class СircuitEditor : MonoBehaviour
    {

    }
}
