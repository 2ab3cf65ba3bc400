/*
 * Coordinates the map editor screen. SelectMap loads the chosen map's stored data through
 * MapLoader and starts an edit session for every map except Default. Save writes the edited data
 * back for the current map and clears the binders' dirty flags. ResetCurrentMap overwrites the
 * current map with the Default map's data and restarts editing, and CalulateBorders traces the
 * elements area as a closed edge collider.
 */
using ElteVan.Mimicry.User.Settings;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Mapping
{
    public class UIMapper : MonoBehaviour
    {
        [SerializeField]
        private MapEditor editor;
        [SerializeField]
        private MapLoader loader;
        [SerializeField]
        private RectTransform elementsParent;
        [SerializeField]
        private EdgeCollider2D bordersCollider;

        public MapId CurrentMap { get; private set; }

        private SettingsManager SettingsManager => SettingsManager.Instance;

        public bool IsDirty => editor.IsDirty;

        public void Initialize()
        {
            loader.Initialize();
        }

        public void Save()
        {
            // The Default map is never written here; saving and resetting only change the other
            // maps.
            if (CurrentMap != MapId.Default)
            {
                var elements = editor.GetMapData();
                SettingsManager.SetMapData(elements, CurrentMap);
                editor.ResetBinders();
            }
        }

        public void ResetCurrentMap()
        {
            if (CurrentMap != MapId.Default)
            {
                var elements = SettingsManager.GetMapData(MapId.Default);
                SettingsManager.SetMapData(elements, CurrentMap);
                loader.LoadMap(elements, out var pairs);
                editor.EditMap(pairs);
            }
        }

        public void StopEdit() => editor.StopEdit();

        public void SelectMap(MapId id)
        {
            CurrentMap = id;
            var elements = SettingsManager.GetMapData(CurrentMap);
            loader.LoadMap(elements, out var pairs);
            if (id != MapId.Default)
                editor.EditMap(pairs);
        }

        public void CalulateBorders()
        {
            var points = new Vector2[5];
            var elementsParentRect = elementsParent.rect;
            // Corners run bottom-left, top-left, top-right, bottom-right and back to the first
            // point to close the loop. A rect from (-400, -300) to (400, 300) gives (-400,-300),
            // (-400,300), (400,300), (400,-300), (-400,-300).
            points[0] = new Vector2(elementsParentRect.xMin, elementsParentRect.yMin);
            points[1] = new Vector2(elementsParentRect.xMin, elementsParentRect.yMax);
            points[2] = new Vector2(elementsParentRect.xMax, elementsParentRect.yMax);
            points[3] = new Vector2(elementsParentRect.xMax, elementsParentRect.yMin);
            points[4] = points[0];
            bordersCollider.points = points;
        }
    }
}
