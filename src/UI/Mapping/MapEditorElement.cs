/*
 * Makes a map element clickable and recolourable in the editor. A pointer press raises OnSelected.
 * Setting Selected stores the flag and switches every Colorizer to its target or default colour,
 * and SetUpdating passes its flag to the UIDragging component.
 */
using System;
using ElteVan.Mimicry.MiniGames;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ElteVan.Mimicry.UI.Mapping
{
    public class MapEditorElement : MapElement, IPointerDownHandler
    {
        [SerializeField]
        private UIDragging dragging;
        [SerializeField]
        private Colorizer[] colorizers;

        private bool selected;

        public event Action OnSelected;

        public bool Selected
        {
            get => selected;
            // Recolours on every assignment, even when the value has not changed.
            set
            {
                selected = value;
                ColorizeImages();
            }
        }

        public void SetUpdating(bool updating)
        {
            dragging.SetUpdating(updating);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            OnSelected?.Invoke();
        }

        private void ColorizeImages()
        {
            foreach (var colorizer in colorizers)
            {
                if (Selected)
                    colorizer.SetTargetColor();
                else
                    colorizer.SetDefaultColor();
            }
        }
    }
}
