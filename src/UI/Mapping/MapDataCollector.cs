/*
 * Declares a component type with no fields, methods or Unity callbacks of its own.
 */
using UnityEngine;

namespace ElteVan.Mimicry.UI.Mapping
{
    public class MapDataCollector : MonoBehaviour
    {
    }
}
