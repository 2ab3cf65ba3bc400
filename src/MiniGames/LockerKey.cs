/*
 * A draggable UI key for the lock game that remembers its spawn transform and can glide to a point
 * over a given time. Move refuses to start while another move is running, using the moving flag.
 * ToDefault clears that flag, stops coroutines and snaps the key home.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

using ElteVan.Mimicry.Utility;
using static UnityEngine.RectTransform;



namespace ElteVan.Mimicry.MiniGames
{
    [RequireComponent(typeof(RectTransform))]
    public class LockerKey : UIDragging
    {
        [SerializeField] private BoxCollider2D boxCollider;
        [SerializeField] private Image image;

        [SerializeField] private float defaultMoveDuration;



        public Bounds Bounds => boxCollider.bounds;



        private Transform startPosition;

        private bool moving;



        /// <summary>
        /// The parent argument becomes the start point used by SetStartPosition,
        /// MoveToStartPosition and ToDefault.
        /// </summary>
        public void Initialize(Sprite sprite, Transform parent)
        {
            image.sprite = sprite;
            startPosition = parent;
        }

        public void ToDefault()
        {
            this.StopAllCoroutines();

            SetUpdating(false);
            // A stopped Move coroutine never reaches its own reset of the flag, so it is cleared
            // here.
            moving = false;

            this.transform.position = startPosition.position;
        }

        public void SetStartPosition()
        {
            transform.position = startPosition.position;
        }

        public IEnumerator MoveToStartPosition()
        {
            yield return Move(startPosition.position, defaultMoveDuration);
        }

        public IEnumerator Move(Vector3 position, float duration)
        {
            if (moving)
            {
                Debug.LogError("Key already moving");
                yield break;
            }

            // Local copy of the current position that shadows the field of the same name, giving
            // the lerp a fixed start.
            var startPosition = transform.position;

            moving = true;
            yield return ProgressAnimation.Progress((x) => transform.position = Vector3.Lerp(startPosition, position, x), 0f, 1f, duration);
            moving = false;
        }
    }
}
