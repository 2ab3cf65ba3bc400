// Stand-in for UnityEngine.RectTransform and RectTransformUtility (working replacement: anchors, pivot and
// size kept as plain values; rect and offsets derived as the engine derives them, without a camera).
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        private Vector2 minAnchor = new Vector2(0.5f, 0.5f);
        private Vector2 maxAnchor = new Vector2(0.5f, 0.5f);
        private Vector2 pivotPoint = new Vector2(0.5f, 0.5f);
        private Vector2 size = new Vector2(100f, 100f);

        public enum Axis
        {
            Horizontal,
            Vertical
        }

        public Vector2 anchorMin
        {
            get => minAnchor;
            set => KeepingPosition(() => minAnchor = value);
        }

        public Vector2 anchorMax
        {
            get => maxAnchor;
            set => KeepingPosition(() => maxAnchor = value);
        }

        public Vector2 pivot
        {
            get => pivotPoint;
            set => KeepingPosition(() => pivotPoint = value);
        }

        public Vector2 sizeDelta
        {
            get => size;
            set => size = value;
        }

        public Vector2 anchoredPosition
        {
            get
            {
                var reference = AnchorReference();
                return new Vector2(localPosition.x - reference.x, localPosition.y - reference.y);
            }
            set
            {
                var reference = AnchorReference();
                localPosition = new Vector3(value.x + reference.x, value.y + reference.y, localPosition.z);
            }
        }

        public Rect rect
        {
            get
            {
                var parentSize = ParentSize();
                var width = size.x + parentSize.x * (maxAnchor.x - minAnchor.x);
                var height = size.y + parentSize.y * (maxAnchor.y - minAnchor.y);
                return new Rect(-pivotPoint.x * width, -pivotPoint.y * height, width, height);
            }
        }

        public Vector2 offsetMin
        {
            get => anchoredPosition - new Vector2(size.x * pivotPoint.x, size.y * pivotPoint.y);
            set
            {
                var offset = value - offsetMin;
                size -= offset;
                anchoredPosition += new Vector2(offset.x * (1f - pivotPoint.x), offset.y * (1f - pivotPoint.y));
            }
        }

        public Vector2 offsetMax
        {
            get => anchoredPosition + new Vector2(size.x * (1f - pivotPoint.x), size.y * (1f - pivotPoint.y));
            set
            {
                var offset = value - offsetMax;
                size += offset;
                anchoredPosition += new Vector2(offset.x * pivotPoint.x, offset.y * pivotPoint.y);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float value)
        {
            var parentSize = ParentSize();
            if (axis == Axis.Horizontal)
            {
                size = new Vector2(value - parentSize.x * (maxAnchor.x - minAnchor.x), size.y);
            }
            else
            {
                size = new Vector2(size.x, value - parentSize.y * (maxAnchor.y - minAnchor.y));
            }
        }

        /// <summary>The engine keeps anchoredPosition when anchors or pivot change; localPosition follows.</summary>
        private void KeepingPosition(System.Action change)
        {
            var position = anchoredPosition;
            change();
            anchoredPosition = position;
        }

        private Vector2 ParentSize() => parent is RectTransform p ? p.rect.size : Vector2.zero;

        private Vector2 AnchorReference()
        {
            if (!(parent is RectTransform p))
            {
                return Vector2.zero;
            }
            var r = p.rect;
            return new Vector2(
                r.x + r.width * (minAnchor.x + (maxAnchor.x - minAnchor.x) * pivotPoint.x),
                r.y + r.height * (minAnchor.y + (maxAnchor.y - minAnchor.y) * pivotPoint.y));
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// Ignores cam and always returns true in this stub, treating the screen point as a world
        /// point; Unity casts a ray through the camera and returns false when it misses the
        /// rectangle's plane.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(screenPoint);
            return true;
        }
    }
}
