/*
 * Instantiates the editor element prefab under the given parent and copies one MapElementData's
 * id, anchors, offsets, scale and alpha onto it. It then turns on the element's dragging.
 */
using UnityEngine;

namespace ElteVan.Mimicry.UI.Mapping
{
    public class MapElementsSpawner : MonoBehaviour
    {
        [SerializeField]
        private MapEditorElement elementPrefab;
        [SerializeField]
        private Transform parent;

        public MapEditorElement Create(MapElementData data)
        {
            var instance = Instantiate(elementPrefab, parent);
            instance.Id = data.Id;

            // Anchors are set before offsets because offsets are measured from the anchors.
            instance.AnchorMin = data.AnchorMin;
            instance.AnchorMax = data.AnchorMax;
            instance.OffsetMin = data.OffsetMin;
            instance.OffsetMax = data.OffsetMax;
            instance.Scale = data.Scale;

            instance.Alpha = data.Alpha;
            instance.SetUpdating(true);
            return instance;
        }
    }
}
