// Stand-in for UnityEngine.Transform (plain stand-in: the parent/child tree, sibling order and local
// values, with world values derived through the parents).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> Children = new();
        private Transform parentTransform;

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;
        /// <summary>
        /// Nothing in this stub sets this flag, whereas Unity sets it to true whenever the
        /// transform is changed.
        /// </summary>
        public bool hasChanged { get; set; }

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value, true);
        }

        public Transform root => parentTransform == null ? this : parentTransform.root;

        public int childCount => Children.Count;

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition);
            set => localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        /// <summary>
        /// Multiplies the scales axis by axis and ignores parent rotation, whereas Unity's lossy
        /// scale also reflects rotated parents.
        /// </summary>
        public Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 localEulerAngles
        {
            get => localRotation.eulerAngles;
            set => localRotation = Quaternion.Euler(value);
        }

        public Vector3 forward
        {
            get => rotation * Vector3.forward;
            set => rotation = Quaternion.LookRotation(value);
        }

        public Vector3 right
        {
            get => rotation * Vector3.right;
            // Unity sets rotation with FromToRotation from the x axis, so this LookRotation-based
            // rotation can differ from Unity's for the same value.
            set => rotation = Quaternion.LookRotation(Vector3.Cross(value, Vector3.up), Vector3.up) * Quaternion.Euler(0f, 90f, 0f);
        }

        public Vector3 up
        {
            get => rotation * Vector3.up;
            // Unity sets rotation with FromToRotation from the y axis, so this LookRotation built
            // from a cross with the x axis can give a different rotation.
            set => rotation = Quaternion.LookRotation(Vector3.Cross(Vector3.right, value), value);
        }

        public void SetParent(Transform value) => SetParent(value, true);

        public void SetParent(Transform value, bool worldPositionStays)
        {
            if (value == parentTransform)
            {
                return;
            }
            var before = FrameLoop.ActiveStates(gameObject);
            var worldPosition = position;
            var worldRotation = rotation;
            parentTransform?.Children.Remove(this);
            parentTransform = value;
            value?.Children.Add(this);
            // Only world position and rotation are kept here, whereas Unity also adjusts
            // localScale to keep the world scale.
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
            }
            FrameLoop.ActivationChanged(before);
        }

        internal void SetParentSilently(Transform value)
        {
            parentTransform?.Children.Remove(this);
            parentTransform = value;
            value?.Children.Add(this);
        }

        public void SetPositionAndRotation(Vector3 newPosition, Quaternion newRotation)
        {
            position = newPosition;
            rotation = newRotation;
        }

        public void SetLocalPositionAndRotation(Vector3 newPosition, Quaternion newRotation)
        {
            localPosition = newPosition;
            localRotation = newRotation;
        }

        public Vector3 TransformPoint(Vector3 point) => position + rotation * Vector3.Scale(lossyScale, point);

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var local = Quaternion.Inverse(rotation) * (point - position);
            var scale = lossyScale;
            return new Vector3(Divide(local.x, scale.x), Divide(local.y, scale.y), Divide(local.z, scale.z));
        }

        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

        public Vector3 InverseTransformDirection(Vector3 direction) => Quaternion.Inverse(rotation) * direction;

        public Vector3 TransformVector(Vector3 vector) => rotation * Vector3.Scale(lossyScale, vector);

        private static float Divide(float value, float by) => by == 0f ? 0f : value / by;

        public void Translate(Vector3 translation) => Translate(translation, Space.Self);

        public void Translate(Vector3 translation, Space relativeTo)
        {
            position += relativeTo == Space.Self ? TransformDirection(translation) : translation;
        }

        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));

        public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            var delta = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self)
            {
                localRotation *= delta;
            }
            else
            {
                rotation = delta * rotation;
            }
        }

        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));

        public void Rotate(Vector3 axis, float angle) => Rotate(axis, angle, Space.Self);

        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            var delta = Quaternion.AngleAxis(angle, axis);
            if (relativeTo == Space.Self)
            {
                localRotation *= delta;
            }
            else
            {
                rotation = delta * rotation;
            }
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var delta = Quaternion.AngleAxis(angle, axis);
            position = point + delta * (position - point);
            rotation = delta * rotation;
        }

        public void LookAt(Transform target) => LookAt(target.position);

        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var direction = worldPosition - position;
            if (direction != Vector3.zero)
            {
                rotation = Quaternion.LookRotation(direction, worldUp);
            }
        }

        public Transform GetChild(int index) => Children[index];

        public Transform Find(string path)
        {
            var current = this;
            foreach (var part in path.Split('/'))
            {
                current = current.Children.FirstOrDefault(c => c.name == part);
                if (current == null)
                {
                    return null;
                }
            }
            return current;
        }

        /// <summary>
        /// A root always reports 0 here and SetSiblingIndex ignores roots, whereas Unity orders
        /// root objects within their scene.
        /// </summary>
        public int GetSiblingIndex() => parentTransform?.Children.IndexOf(this) ?? 0;

        public void SetSiblingIndex(int index)
        {
            if (parentTransform == null)
            {
                return;
            }
            var siblings = parentTransform.Children;
            siblings.Remove(this);
            siblings.Insert(Mathf.Clamp(index, 0, siblings.Count), this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public bool IsChildOf(Transform other)
        {
            for (var t = this; t != null; t = t.parentTransform)
            {
                if (t == other)
                {
                    return true;
                }
            }
            return false;
        }

        public void DetachChildren()
        {
            foreach (var child in Children.ToArray())
            {
                child.SetParent(null);
            }
        }

        public IEnumerator GetEnumerator() => Children.ToArray().GetEnumerator();

        internal void TakeOver(Transform other)
        {
            localPosition = other.localPosition;
            localRotation = other.localRotation;
            localScale = other.localScale;
            parentTransform = other.parentTransform;
            if (parentTransform != null)
            {
                parentTransform.Children[parentTransform.Children.IndexOf(other)] = this;
            }
            foreach (var child in other.Children)
            {
                child.parentTransform = this;
                Children.Add(child);
            }
            other.Children.Clear();
            other.parentTransform = null;
            other.IsDestroyed = true;
        }
    }

    public enum Space
    {
        World,
        Self
    }
}
