/*
 * Draggable wrench that remembers its spawn transform and can animate back to it. The moving flag
 * stops a new Move from starting while one is still running.
 */
using ElteVan.Mimicry.Utility;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.MiniGames
{
    public class Wrench : UIDragging
    {
        [SerializeField]
        private BoxCollider2D boxCollider;
        [SerializeField]
        private Image image;
        [SerializeField]
        private float defaultMoveDuration;
        private Transform startPosition;
        private bool moving;

        public Bounds Bounds => boxCollider.bounds;

        public void Initialize(Sprite sprite, Transform parent)
        {
            image.sprite = sprite;
            image.rectTransform.sizeDelta = sprite.rect.size;
            // The transform is stored rather than its position, so returns follow the spawn point
            // if it moves.
            startPosition = parent;
        }

        public void ToDefault()
        {
            // Stopping coroutines can cut a Move short, so the moving flag is cleared here by
            // hand.
            StopAllCoroutines();
            SetUpdating(false);
            moving = false;
            transform.position = startPosition.position;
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
                // A rejected move ends at once, so a caller waiting on it continues immediately
                // without the wrench moving.
                Debug.LogError("Key already moving");
                yield break;
            }

            var startPosition = transform.position;
            moving = true;

            yield return ProgressAnimation.Progress(x =>
            {
                transform.position = Vector3.Lerp(startPosition, position, x);
            },
            0, 1, duration);

            moving = false;

        }
    }
}
