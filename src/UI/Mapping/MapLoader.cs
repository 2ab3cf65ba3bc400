/*
 * Resolves layout data for a fixed set of on-screen UI elements and applies it to them. Initialize
 * runs once: it reads the default preset, passes it to the settings manager and keeps it keyed by
 * element Id. LoadMap then matches each element against the supplied data, falling back first to
 * that default set and then to an empty record carrying only the Id. The resulting pairs keep the
 * order of the elements array and are applied in a second pass, which copies anchors, offsets,
 * scale and alpha onto each element.
 */
using System.Collections.Generic;
using System.Linq;
using ElteVan.Mimicry.User.Settings;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Mapping
{
    public class MapLoader : MonoBehaviour
    {
        [SerializeField] private MapPreset defaultPreset;
        [SerializeField] private MapElement[] elements;

        /// <summary>
        /// Stays empty until Initialize runs, so if LoadMap is called earlier, every element
        /// missing from its input gets a blank record.
        /// </summary>
        private Dictionary<string, MapElementData> defaultDataSet = new Dictionary<string, MapElementData>();

        private SettingsManager SettingsManager => SettingsManager.Instance;
        public bool Initialized { get; private set; }

        public void Initialize()
        {
            // Only the first call has any effect; later calls return before the preset is read
            // again.
            if (Initialized)
                return;

            Initialized = true;
            var data = defaultPreset.GetData();

            SettingsManager.ReplaceEmptyMaps(data);
            
            // ToDictionary throws if two preset entries share an Id, and so does the same
            // conversion in LoadMap for its input.
            defaultDataSet = data.ToDictionary(x => x.Id, y => y);
        }

        public void LoadMap(MapElementData[] data, out List<KeyValuePair<MapElement, MapElementData>> pairs)
        {
            pairs = new List<KeyValuePair<MapElement, MapElementData>>();
            var dataSet = data.ToDictionary(x => x.Id, y => y);

            foreach (var element in elements)
            {
                if (dataSet.TryGetValue(element.Id, out var d))
                {
                    pairs.Add(new KeyValuePair<MapElement, MapElementData>(element, d));
                    continue;
                }

                if (defaultDataSet.TryGetValue(element.Id, out var defaultData))
                {
                    pairs.Add(new KeyValuePair<MapElement, MapElementData>(element, defaultData));
                    continue;
                }

                pairs.Add(new KeyValuePair<MapElement, MapElementData>(element, new MapElementData { Id = element.Id }));
            }

            foreach (var pair in pairs)
            {
                ReplaceElement(pair.Key, pair.Value);
            }
        }

        private void ReplaceElement(MapElement element, MapElementData data)
        {
            element.AnchorMin = data.AnchorMin;
            element.AnchorMax = data.AnchorMax;
            element.OffsetMin = data.OffsetMin;
            element.OffsetMax = data.OffsetMax;
            element.Scale = data.Scale;
            // Unless the record sets AlphaOverrided, the element takes the global UITransparency
            // value, so changing that setting reaches only elements without their own alpha.
            element.Alpha = data.AlphaOverrided ? data.Alpha : SettingsManager.UITransparency;
        }
    }
}
