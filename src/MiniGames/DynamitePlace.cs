/*
 * Base for a drop target that pulls a piece onto an anchor chosen by the subclass and then lets
 * the subclass finish the grab. IsActive and the collider are always toggled together, and Reset
 * reactivates the place before running the subclass's reset hook.
 */
using ElteVan.Mimicry.Utility;
using System.Collections;
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public abstract class DynamitePlace : MonoBehaviour
    {
        public bool IsActive { get; private set; } = true;
        [SerializeField]
        protected Collider2D Collider;
        [SerializeField]
        private float grabDuration;

        protected abstract Transform GetNextPoint(DynamiteElement element);
        protected abstract void EndGrab();

        public void Reset()
        {
            SetActivePlace(true);
            OnReset();
        }

        public IEnumerator GrabElement(DynamiteElement element)
        {
            var target = GetNextPoint(element);
            element.transform.SetParent(target);
            // The element is reparented first, so the lerp runs in the anchor's local space, from
            // the current offset to the anchor's origin over grabDuration.
            var startPosition = element.transform.localPosition;

            yield return ProgressAnimation.Progress(t =>
            {
                element.transform.localPosition = Vector3.Lerp(startPosition, Vector3.zero, t);
            },
            0, 1, grabDuration);

            EndGrab();
        }

        public void SetActivePlace(bool value)
        {
            Collider.enabled = value;
            IsActive = value;
        }

        protected virtual void OnReset() { }
    }
}
