/*
 * Runs an edit session for a set of map elements by keeping one MapDataBinder per element. EditMap
 * replaces any earlier session, builds a model and binder for each pair, then initializes and
 * syncs them. Every frame, Update copies element placement into the models, and GetMapData gathers
 * their data in list order.
 */
using System.Collections.Generic;
using System.Linq;
using ElteVan.Mimicry.User.Settings;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Mapping
{
    public class MapEditor : MonoBehaviour
    {
        [SerializeField]
        private ElementModifier elementModifier;

        private List<MapDataBinder> binders = new List<MapDataBinder>();

        private SettingsManager SettingsManager => SettingsManager.Instance;

        public bool IsDirty => binders.Any(x => x.IsDirty);

        private void Update()
        {
            for (int i = 0; i < binders.Count; i++)
            {
                binders[i].Update();
            }
        }

        public void EditMap(IEnumerable<KeyValuePair<MapElement, MapElementData>> pairs)
        {
            if (binders.Count > 0)
                StopEdit();

            foreach (var pair in pairs)
            {
                var model = new MapDataModel(pair.Value, SettingsManager.UITransparency);
                // Each key must be a MapEditorElement; any other MapElement makes this cast throw
                // InvalidCastException.
                var binder = new MapDataBinder((MapEditorElement) pair.Key, model, elementModifier);
                binders.Add(binder);
            }

            // Forces a canvas layout pass so Initialize reads each element's current rect and
            // position when it resets anchors.
            Canvas.ForceUpdateCanvases();
            foreach (var binder in binders)
            {
                binder.Initialize();
                binder.Update();
            }
        }

        public void ResetBinders()
        {
            for (int i = 0; i < binders.Count; i++)
            {
                binders[i].IsDirty = false;
            }
        }

        public void StopEdit()
        {
            foreach (var binder in binders)
                binder.Dispose();

            binders.Clear();
        }

        public MapElementData[] GetMapData()
        {
            return binders.Select(x => x.GetMapData()).ToArray();
        }
    }
}
