/*
 * Base view for a timed quick-time event: it holds a general and a boost progress slider and a
 * speed button placed inside a zone, and QTEGame drives it through Tick and the slider setters.
 * Subclasses supply the show and hide coroutine for the button and may hook into OnReset and Tick.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.MiniGames
{
    public abstract class BaseQTEView : MonoBehaviour
    {
        [SerializeField] protected Slider GeneralSlider;
        [SerializeField] protected Slider BoostSlider;
        [SerializeField] private RectTransform buttonZone;
        [SerializeField] private RectTransform speedButtonTransform;

        /// <summary>
        /// QTEGame yields on this coroutine, so a show or hide step finishes before its next wait
        /// starts.
        /// </summary>
        public abstract IEnumerator SetButtonVisible(bool visible);

        /// <summary>
        /// Zeroes both sliders before the OnReset hook runs, so subclasses see a cleared view.
        /// </summary>
        public void ToDefault()
        {
            SetGeneralSlider(0f);
            SetBoosrSlider(0f);
            
            OnReset();
        }

        public virtual void Tick()
        {
        }
        
        public void SetGeneralSlider(float value)
        {
            GeneralSlider.value = value;
        }
        
        public void SetBoosrSlider(float value)
        {
            BoostSlider.value = value;
        }

        protected virtual void OnReset()
        {
            
        }

        protected void SetButtonRandomPosition()
        {
            // Picks x in the range from 0 to zone width minus half the button width, and y
            // likewise; a zone 400 wide with a button 100 wide gives x between 0 and 350.
            Vector2 vector2 = new Vector2(
                Random.Range(0f, buttonZone.rect.width - speedButtonTransform.rect.width / 2), 
                Random.Range(0f, buttonZone.rect.height - speedButtonTransform.rect.height / 2));
            speedButtonTransform.anchoredPosition = vector2;
        }
    }
}
