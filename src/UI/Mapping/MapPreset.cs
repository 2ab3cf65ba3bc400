/*
 * Asset holding a serialized array of map element data. GetData returns a new array, so replacing
 * entries in it leaves the asset's array unchanged.
 */
using System.Linq;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Mapping
{
    [CreateAssetMenu(menuName = "Mimicry" + "/" + "UIMapping" + "/" + nameof(MapPreset),
        fileName = nameof(MapPreset))]
    public class MapPreset : ScriptableObject
    {
        [SerializeField]
        private MapElementData[] data;

        public MapElementData[] GetData()
        {
            return data.ToArray();
        }

        public void SetData(MapElementData[] newData)
        {
        }
    }
}
