/*
 * Wraps one MapElementData in observables, one for each editable property, plus a selection flag
 * that starts false and is not stored in the data. Each property observable starts from the data's
 * value and is given a callback that writes new values into the data field. GetMapData returns
 * that field with whatever writes it has received.
 */
using UnityEngine;

namespace ElteVan.Mimicry.UI.Mapping
{
    public class MapDataModel
    {
        public readonly Observable<Vector3> Position;
        public readonly Observable<Vector2> Scale;
        public readonly Observable<Vector2> Size;
        public readonly Observable<Vector2> AnchorMin;
        public readonly Observable<Vector2> AnchorMax;
        public readonly Observable<Vector2> OffsetMin;
        public readonly Observable<Vector2> OffsetMax;
        public readonly Observable<float> Alpha;
        public readonly Observable<bool> Selected;
        private MapElementData data;

        public MapDataModel(MapElementData initData, float defaultAlpha)
        {
            data = initData;
            Position = new Observable<Vector3>(data.Position, x => data.Position = x);
            Scale = new Observable<Vector2>(data.Scale, x => data.Scale = x);
            Size = new Observable<Vector2>(data.Size, x => data.Size = x);
            AnchorMin = new Observable<Vector2>(data.AnchorMin, x => data.AnchorMin = x);
            AnchorMax = new Observable<Vector2>(data.AnchorMax, x => data.AnchorMax = x);
            OffsetMin = new Observable<Vector2>(data.OffsetMin, x => data.OffsetMin = x);
            OffsetMax = new Observable<Vector2>(data.OffsetMax, x => data.OffsetMax = x);
            // Alpha starts from the stored value only when AlphaOverrided is set and otherwise
            // from defaultAlpha. For example, with the flag false and defaultAlpha 0.6, it starts
            // at 0.6 whatever data.Alpha holds. Once the callback stores 0.8, the flag is set, so
            // a model built from this data afterwards starts at 0.8.
            Alpha = new Observable<float>(data.AlphaOverrided ? data.Alpha : defaultAlpha, x =>
            {
                data.Alpha = x;
                data.AlphaOverrided = true;
            });
            Selected = new Observable<bool>(default);
        }

        public void Dispose()
        {
            Position.Dispose();
            Scale.Dispose();
            Size.Dispose();
            AnchorMin.Dispose();
            AnchorMax.Dispose();
            OffsetMin.Dispose();
            OffsetMax.Dispose();
            Alpha.Dispose();
            Selected.Dispose();
        }

        public MapElementData GetMapData()
        {
            return data;
        }
    }
}
