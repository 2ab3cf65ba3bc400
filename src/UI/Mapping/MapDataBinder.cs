/*
 * Keeps one editable map element and its data model in step in both directions. The constructor
 * turns on the element's dragging and subscribes to the model's observables, so scale, size,
 * offsets, anchors, alpha and selection flow into the element. Update copies the element's
 * position, anchors and offsets back into the model. A click on the element hands the model to the
 * ElementModifier, and Dispose undoes the subscriptions, the click handler and the dragging.
 */
using ElteVan.Mimicry.Utility.Events.Subscriptions;

namespace ElteVan.Mimicry.UI.Mapping
{
    public class MapDataBinder
    {
        private MapEditorElement element;
        private MapDataModel model;
        private ElementModifier elementModifier;
        
        private Subscriptions subscriptions = new Subscriptions();

        public bool IsDirty { get; set; }

        public MapDataBinder(MapEditorElement element,
            MapDataModel model,
            ElementModifier elementModifier)
        {
            this.element = element;
            this.model = model;
            this.elementModifier = elementModifier;

            this.element.SetUpdating(true);
            this.element.Selected = false;
            this.subscriptions.Add(new ObservaleSubscription<UnityEngine.Vector2>(
                    model.Scale, x => this.element.Scale = x))
                .Add(new ObservaleSubscription<UnityEngine.Vector2>(
                    model.Size, x => this.element.Size = x))
                .Add(new ObservaleSubscription<UnityEngine.Vector2>(
                    model.OffsetMin, x => this.element.OffsetMin = x))
                .Add(new ObservaleSubscription<UnityEngine.Vector2>(
                    model.OffsetMax, x => this.element.OffsetMax = x))
                .Add(new ObservaleSubscription<UnityEngine.Vector2>(
                    model.AnchorMin, x => this.element.AnchorMin = x))
                .Add(new ObservaleSubscription<UnityEngine.Vector2>(
                    model.AnchorMax, x => this.element.AnchorMax = x))
                .Add(new ObservaleSubscription<float>(
                    model.Alpha, x => this.element.Alpha = x))
                .Add(new ObservaleSubscription<bool>(
                    model.Selected, x => this.element.Selected = x));
            this.element.OnSelected += Select;
        }

        public void Dispose()
        {
            model.Dispose();
            element.SetUpdating(false);
            subscriptions.UnsubscribeAll();
            element.OnSelected -= Select;
        }

        public void Initialize()
        {
            ResetAnchors();
        }

        public void Update()
        {
            // Only placement is copied back; Scale, Size and Alpha reach the element from the
            // model and are never read from it here.
            model.Position.Value = element.Position;
            model.AnchorMin.Value = element.AnchorMin;
            model.AnchorMax.Value = element.AnchorMax;
            model.OffsetMin.Value = element.OffsetMin;
            model.OffsetMax.Value = element.OffsetMax;
        }

        public MapElementData GetMapData()
        {
            return model.GetMapData();
        }

        private void ResetAnchors()
        {
            // World position and rect size are read before the anchors change because, with a
            // point anchor, sizeDelta equals the rect size. For example, an element stretched over
            // an 800x600 parent with sizeDelta (0,0) would shrink to zero at centre anchors unless
            // Size is restored to (800,600).
            var position = element.Position;
            var rect = element.Rect;
            var size = new UnityEngine.Vector2(rect.width, rect.height);
            var anchor = UnityEngine.Vector2.one * 0.5f;

            element.AnchorMin = anchor;
            element.AnchorMax = anchor;

            element.Position = position;
            element.Size = size;
        }

        private void Select()
        {
            // Any click marks the binder dirty, even if no edit follows.
            IsDirty = true;
            elementModifier.Select(model);
        }
    }
}
