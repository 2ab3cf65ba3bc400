/*
 * In classic game mode, lets an inventory icon be dragged with the pointer. It raises onStartDrag
 * when a drag begins and onEndDrag with the release screen position when it ends, then snaps back
 * to its local origin. startDrag marks a drag in progress, so disabling mid-drag also snaps the
 * icon back.
 */
using System;
using ElteVan.Mimicry.Game.Modes;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ElteVan.Mimicry.UI.Game.Inventory
{
    public class InventoryIcon : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        private bool startDrag;
        /// <summary>
        /// Both events start with empty handlers, so they can be invoked without null checks.
        /// </summary>
        public event Action onStartDrag = () => { };
        public event Action<Vector2> onEndDrag = (a) => { };
        
        public void OnBeginDrag(PointerEventData eventData)
        {
            if (GameModeObjectsManager.IsClassic)
            {
                onStartDrag();
                startDrag = true;
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (GameModeObjectsManager.IsClassic)
            {
                // Follows the pointer's screen position.
                transform.position = eventData.position;
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (GameModeObjectsManager.IsClassic)
            {
                onEndDrag(eventData.position);
                transform.localPosition = Vector3.zero;
                startDrag = false;
            }
        }

        private void OnDisable() 
        {
            if( startDrag )
            {
                transform.localPosition = Vector3.zero;
            }   
        }
    }
}
