/*
 * Serializable holder for three map layouts, one for each of MapId Default, OptionA and OptionB.
 * SetData ignores any other id, while GetData throws NotImplementedException for one. RelpaceEmpty
 * fills each null slot with the given default array.
 */
using System;

namespace ElteVan.Mimicry.UI.Mapping
{
    [Serializable]
    public class MapSerializedData
    {
        public MapElementData[] Default;
        public MapElementData[] OptionA;
        public MapElementData[] OptionB;

        public void SetData(MapId map, MapElementData[] data)
        {
            switch (map)
            {
                case MapId.Default:
                    Default = data;
                    break;

                case MapId.OptionA:
                    OptionA = data;
                    break;

                case MapId.OptionB:
                    OptionB = data;
                    break;

                default:
                    break;
            }
        }

        public MapElementData[] GetData(MapId map)
        {
            return map switch
            {
                MapId.Default => Default,
                MapId.OptionA => OptionA,
                MapId.OptionB => OptionB,
                _ => throw new NotImplementedException()
            };
        }

        /// <summary>
        /// Only null slots are filled, so an empty array is kept. Filled slots receive the same
        /// array reference: with OptionA and OptionB null, both end up holding defaultPreset
        /// itself.
        /// </summary>
        public void RelpaceEmpty(MapElementData[] defaultPreset)
        {
            RepairData(MapId.Default, defaultPreset);
            RepairData(MapId.OptionA, defaultPreset);
            RepairData(MapId.OptionB, defaultPreset);
        }

        private void RepairData(MapId id, MapElementData[] defaultData)
        {
            var data = GetData(id);
            if (data == null)
                SetData(id, defaultData);
        }
    }
}
