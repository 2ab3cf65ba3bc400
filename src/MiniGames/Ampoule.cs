/*
 * Draggable UI vessel that holds a decimal volume, shows its max as text and its fill as an image
 * ratio, and keeps a list of other ampoules it currently overlaps through 2D triggers. When a drag
 * ends, a caller takes the nearest overlapping ampoule, checks CanTransfuse, then calls Transfuse
 * to move volume between the two. MoveToLocalZero tweens the ampoule to a given position, and
 * CanUpdate reports false for the whole move. Clear empties the overlap list and drops the moving
 * flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Extensions;

namespace ElteVan.Mimicry.MiniGames
{
    public class Ampoule : UIDragging, IFillingGameSample
    {
        [SerializeField] private TextMeshProUGUI maxVolumeText;
        [SerializeField] private Image fillImage;
        [field: SerializeField] public bool FillPartial { get; private set; }

        [SerializeField] private float returnAnimationDuration;

        public decimal Value { get; private set; }
        public decimal MaxValue { get; private set; }

        /// <summary>
        /// Ampoules overlapping this one right now: added on trigger enter without duplicates,
        /// removed on trigger exit.
        /// </summary>
        private List<Ampoule> ampoules = new List<Ampoule>();
        private bool moving;

        protected override bool CanUpdate() => !moving;

        private void OnTriggerEnter2D(Collider2D collision)
        {
            if (collision.gameObject.TryGetComponent(out Ampoule ampoule) && !ampoules.Contains(ampoule))
            {
                ampoules.Add(ampoule);
            }
        }

        private void OnTriggerExit2D(Collider2D collision)
        {
            if (collision.gameObject.TryGetComponent(out Ampoule ampoule))
            {
                ampoules.Remove(ampoule);
            }
        }

        public void SetMaxValue(decimal value)
        {
            MaxValue = value;
            maxVolumeText.text = MaxValue.ToString();
        }

        public void SetValue(decimal value)
        {
            Value = value;
            // The ratio divides by MaxValue, so SetMaxValue should be called first for the fill to
            // be meaningful.
            SetFillAmount((float)Value / (float)MaxValue);
        }

        public void SetFillAmount(float fillAmount)
        {
            fillImage.fillAmount = fillAmount;
        }

        public void Clear()
        {
            ampoules.Clear();
            moving = false;
        }

        public bool CanTransfuse(Ampoule ampoule)
        {
            // Pour from a non-partial ampoule into a partial one only when the combined volume
            // fits; e.g. 3 into a partial holding 2 of 5 passes, since 5 <= 5.
            bool CanTransfuseToPartial() => !FillPartial && ampoule.FillPartial && Value + ampoule.Value <= ampoule.MaxValue;
            // Pour from a partial ampoule into an empty non-partial one only when this ampoule
            // holds at least that ampoule's full capacity.
            bool CanTransfuseFromPartial() => FillPartial && !ampoule.FillPartial && ampoule.Value == decimal.Zero && Value >= ampoule.MaxValue;
            bool HasValue() => Value != decimal.Zero;

            return HasValue() && (CanTransfuseToPartial() || CanTransfuseFromPartial());
        }

        public void Transfuse(Ampoule ampoule)
        {
            // Moves the smaller of the target's free room and this ampoule's volume; e.g. target 2
            // of 5 has room 3, so a source holding 4 gives 3 and keeps 1.
            var difference = ampoule.MaxValue - ampoule.Value;
            var value = difference > Value ? Value : difference;

            ampoule.SetValue(ampoule.Value + value);
            SetValue(Value - value);
        }

        public bool TryGetNearestAmpoule(out Ampoule ampoule)
        {
            if (ampoules.Count > 0)
            {
                ampoule = ampoules.GetNearest(transform.position);
                return true;
            }

            ampoule = null;
            return false;
        }

        public IEnumerator MoveToLocalZero(Vector3 position)
        {
            // Refuses a second move while one is still running, because both would write the
            // position.
            if (moving)
            {
                Debug.LogError("Ampoule already moving");
                yield break;
            }

            var startPosition = transform.position;
            moving = true;
            // Interpolates the world position from where the move started to the given point over
            // returnAnimationDuration.
            yield return ProgressAnimation.Progress(x => transform.position = Vector3.Lerp(startPosition, position, x), 0f, 1f, returnAnimationDuration);
            moving = false;
        }
    }
}
