/*
 * Makes an object follow the pointer while it is dragged. The drag handlers store the pointer
 * position, and Update eases Target toward it every frame. Subclasses decide through
 * TryGetPosition how a pointer event becomes a position, and they may hook the begin, drag and end
 * steps, each of which runs its hook before raising the matching event. Dragging starts, continues
 * and ends only while Updating is true, and at the end an optional push gives the Rigidbody2D a
 * velocity toward the last pointer position.
 */
using System;
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ElteVan.Mimicry.MiniGames
{
    [RequireComponent(typeof(Rigidbody2D))]
    public abstract class BaseDragging : MonoBehaviour,
        IDragHandler, IBeginDragHandler, IEndDragHandler, IPointerDownHandler
    {
        public event Action OnSelected;
        public event Action<Vector3> OnDragStarted;
        public event Action<Vector3> OnDragEnded;
        public event Action<Vector3> OnDragged;

        /// <summary>
        /// Checked by Update and by every drag handler. Turning it off through SetUpdating also
        /// ends a drag in progress.
        /// </summary>
        [field: SerializeField]
        public bool Updating { get; private set; }
        public bool Dragging { get; private set; }

        [SerializeField] 
        protected Transform Target;
        
        [SerializeField]
        protected Rigidbody2D Body;
        
        [SerializeField]
        [Min(0.01f)]
        protected float Speed = 10;
        
        [SerializeField]
        [Min(0)]
        protected float PushForce;

        [SerializeField]
        protected bool DrapToCenter;
        
        /// <summary>
        /// The last pointer position reported by OnDrag, which is the point Target eases toward.
        /// </summary>
        protected Vector3 TargetPosition;
        /// <summary>
        /// The offset from the grab point to Target at the start of a drag. It is added to
        /// TargetPosition so the object keeps its grip point instead of jumping its center under
        /// the pointer. It is left unchanged when DrapToCenter is set.
        /// </summary>
        protected Vector3 CenterOffset;
        
        protected virtual void Update()
        {
            if (!Updating || !Dragging || !CanUpdate())
            {
                return;
            }

            MoveToDirection();
        }

        protected virtual bool CanUpdate()
        {
            return true;
        }
        
        protected virtual void MoveToDirection()
        {
            // A Lerp factor of deltaTime × Speed closes a share of the remaining gap each frame.
            // At Speed 10 and 0.016 s per frame, that is about 16% of the distance.
            Target.position = Vector3.Lerp(Target.position, TargetPosition + CenterOffset, Time.deltaTime * Speed);
        }
        
        protected virtual void OnDragBeginning(Vector3 position)
        {
            if (Body != null)
            {
                // Clears leftover motion so that physics does not carry the object while it is
                // being dragged.
                Body.linearVelocity = Vector3.zero;
            }
        }

        protected virtual void OnDragEnding(Vector3 position)
        {
            if (Body != null && PushForce > 0)
            {
                // The direction from Target to the last pointer point, limited to unit length. A
                // gap of 0.5 gives half of PushForce, and any gap over 1 gives the full PushForce.
                var direction = TargetPosition - Target.transform.position;
                
                Body.linearVelocity = (direction.magnitude > 1 ? direction.normalized : direction) * PushForce;
            }
        }

        protected virtual void OnDragging(Vector3 position)
        {
            
        }
        
        protected abstract bool TryGetPosition(PointerEventData eventData, out Vector3 position);

        public void OnBeginDrag(PointerEventData eventData)
        {
            // A second begin is ignored while a drag is already running, and so is a begin whose
            // position cannot be read.
            if (Dragging || !Updating || !TryGetPosition(eventData, out var position))
            {
                return;
            }

            if (!DrapToCenter)
            {
                CenterOffset = Target.transform.position - position;
            }
            
            Dragging = true;
            
            OnDragBeginning(position);
            
            OnDragStarted?.Invoke(position);
        }
        
        public void OnEndDrag(PointerEventData eventData)
        {
            if (!Dragging || !Updating || !TryGetPosition(eventData, out var position))
            {
                return;
            }
            
            Dragging = false;
            
            OnDragEnding(position);
            
            OnDragEnded?.Invoke(position);
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!Dragging || !Updating || !TryGetPosition(eventData, out var position))
            {
                return;
            }

            TargetPosition = position;
            
            OnDragging(position);
            
            OnDragged?.Invoke(position);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // Raised on every press, whether or not Updating or Dragging is set.
            OnSelected?.Invoke();
        }

        public void SetUpdating(bool updating)
        {
            Updating = updating;

            if (Updating)
            {
                return;
            }
            
            // Stops any velocity left from the last push as well as the drag itself.
            Body.linearVelocity = Vector2.zero;
            Dragging = false;
        }

        public void SetPosition(Vector3 position)
        {
            Target.position = position;
        }
    }
}
