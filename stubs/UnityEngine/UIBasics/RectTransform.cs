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

        public enum Edge
        {
            Left,
            Right,
            Top,
            Bottom
        }

        public Vector2 anchorMin
        {
            get => minAnchor;
            set => minAnchor = value;
        }

        public Vector2 anchorMax
        {
            get => maxAnchor;
            set => maxAnchor = value;
        }

        public Vector2 pivot
        {
            get => pivotPoint;
            set => pivotPoint = value;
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

        public Vector3 anchoredPosition3D
        {
            get => new Vector3(anchoredPosition.x, anchoredPosition.y, localPosition.z);
            set
            {
                anchoredPosition = value;
                localPosition = new Vector3(localPosition.x, localPosition.y, value.z);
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

        public void GetLocalCorners(Vector3[] corners)
        {
            var r = rect;
            corners[0] = new Vector3(r.xMin, r.yMin, 0f);
            corners[1] = new Vector3(r.xMin, r.yMax, 0f);
            corners[2] = new Vector3(r.xMax, r.yMax, 0f);
            corners[3] = new Vector3(r.xMax, r.yMin, 0f);
        }

        public void GetWorldCorners(Vector3[] corners)
        {
            GetLocalCorners(corners);
            for (var i = 0; i < 4; i++)
            {
                corners[i] = TransformPoint(corners[i]);
            }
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
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(screenPoint);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam = null)
        {
            ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out var local);
            var r = rect.rect;
            return local.x >= r.xMin && local.x <= r.xMax && local.y >= r.yMin && local.y <= r.yMax;
        }
    }
}
