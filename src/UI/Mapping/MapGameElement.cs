/*
 * Map element that gets a new GUID Id on editor Reset when its Id is null or empty.
 */
using System;
using UnityEngine;
using UnityEngine.UIElements;

namespace ElteVan.Mimicry.UI.Mapping
{
    public class MapGameElement : MapElement, IMapElement
    {
        private void Reset()
        {
            SetId();
        }

        private void SetId()
        {
            if (string.IsNullOrEmpty(Id))
                Id = Guid.NewGuid().ToString();
        }
    }
}
