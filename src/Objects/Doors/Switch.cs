/*
 * Moves and rotates an object, such as a door, between a closed and an opened local pose over
 * duration seconds. The first call to any open or close method captures the current pose as the
 * pose of the starting state and derives the other pose by adding positionDelta and rotationDelta.
 * Open and Close act only from the matching rest state and only when not locked. They pass through
 * OPENING or CLOSING, animate in a coroutine and report each state change through onStateChange.
 * The silent methods jump straight to the pose with no sound or event, and the forced methods
 * retry until the target state is reached.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

using Debug = UnityEngine.Debug;

namespace ElteVan.Mimicry.Objects.Doors
{
    public class Switch : MonoBehaviour
    {
        public readonly UnityEvent<SwitchState> onStateChange = new UnityEvent<SwitchState>();
        
        /// <summary>
        /// The state before Initialize, which decides whether the captured pose counts as closed or
        /// opened. Only CLOSED and OPENED are accepted there.
        /// </summary>
        public SwitchState state = SwitchState.CLOSED;
        
        /// <summary>
        /// While set, Open and Close do nothing, and the forced routines keep retrying.
        /// </summary>
        public bool isLocked;

        public Vector3 positionDelta;
        public Vector3 rotationDelta;
        
        public float duration;
        
        public AudioClip openSound;
        public AudioClip closeSound;
        
        private Vector3 openedPosition;
        private Vector3 closedPosition;
        
        private Quaternion openedRotation;
        private Quaternion closedRotation;
        
        private AudioSource audioSource;
        
        private bool isInitialized;

        private Coroutine moveRoutine;
        
        /// <summary>
        /// Works in local space, so the deltas are relative to the parent.
        /// </summary>
        private Vector3 Position
        {
            get => transform.localPosition;
            set => transform.localPosition = value;
        }
        
        private Quaternion Rotation
        {
            get => transform.localRotation;
            set => transform.localRotation = value;
        }
        
        private void Initialize()
        {
            if (isInitialized)
            {
                return;
            }

            // For example, starting CLOSED at local (0,0,0) with positionDelta (0,2,0) gives a
            // closed pose at (0,0,0) and an opened pose at (0,2,0). Starting OPENED swaps the two.
            var position0 = Position;
            var position1 = position0 + positionDelta;

            var rotation0 = Rotation;
            var rotation1 = rotation0 * Quaternion.Euler(rotationDelta);

            if (state == SwitchState.OPENED)
            {
                openedPosition = position0;
                closedPosition = position1;
                
                openedRotation = rotation0;
                closedRotation = rotation1;
            }
            else if (state == SwitchState.CLOSED)
            {
                openedPosition = position1;
                closedPosition = position0;
                
                openedRotation = rotation1;
                closedRotation = rotation0;
            }
            else
            {
                Debug.LogError("Incorrect starting state for Switch:", this);
            }

            // Reuses an AudioSource on the object, or adds one that stays silent until PlaySound.
            audioSource = GetComponent<AudioSource>();
            if (audioSource == null)
            {
                audioSource = gameObject.AddComponent<AudioSource>();
                audioSource.playOnAwake = false;
            }

            isInitialized = true;
        }

        public void Open() 
        {
            Initialize();

            // Only a fully closed, unlocked switch can start opening, so calls made during OPENING
            // or CLOSING are ignored.
            if (isLocked || state != SwitchState.CLOSED)
            {
                return;
            }
            
            SetState(SwitchState.OPENING);

            moveRoutine = StartCoroutine(MoveToState(SwitchState.OPENED, openedPosition, openedRotation));
            
            PlaySound(openSound);
        }

        public void OpenSilently()
        {
            Initialize();

            // Stops a running animation so that it cannot overwrite the pose set next.
            InterruptMovement();

            Position = openedPosition;
            Rotation = openedRotation;

            // The state is set directly rather than through SetState, so onStateChange is not
            // raised.
            state = SwitchState.OPENED;
        }
        
        public void OpenForced()
        {
            StartCoroutine(OpenForcedRoutine());
        }
        
        private IEnumerator OpenForcedRoutine() 
        {
            // A try may be ignored, for example while locked or still closing. Waiting one
            // duration lets a running close finish before the next try.
            while (state != SwitchState.OPENED)
            {
                Open();

                yield return new WaitForSeconds(duration);
            }
        }
        
        public void Close() 
        {
            Initialize();
            
            if (isLocked || state != SwitchState.OPENED)
            {
                return;
            }
            
            SetState(SwitchState.CLOSING);

            moveRoutine = StartCoroutine(MoveToState(SwitchState.CLOSED, closedPosition, closedRotation));

            PlaySound(closeSound);
        }

        public void CloseSilently()
        {
            Initialize();

            InterruptMovement();

            Position = closedPosition;
            Rotation = closedRotation;

            state = SwitchState.CLOSED; 
        }
        
        public void CloseForced() 
        {
            StartCoroutine(CloseForcedRoutine());
        }
        
        private IEnumerator CloseForcedRoutine() 
        {
            while (state != SwitchState.CLOSED)
            {
                Close();

                yield return new WaitForSeconds(duration);
            }
        }

        public void Open(Vector3 rotation)
        {
            rotationDelta = rotation;
            // Builds the open rotation from the closed rotation with the given angles before
            // opening.
            openedRotation = closedRotation * Quaternion.Euler(rotation);
            Open();
        }

        public void SetDuration(float duration)
        {
            this.duration = duration;
        }

        private IEnumerator MoveToState(SwitchState targetState, Vector3 targetPosition, Quaternion targetRotation)
        {
            // The animation starts from the current pose, so it always takes the full duration.
            var sourcePosition = Position;
            var sourceRotation = Rotation;
            
            var elapsed = 0f;
            while (elapsed < duration)
            {
                // For example, with a duration of 0.5 s the pose is halfway at 0.25 s elapsed. A
                // duration of zero skips the loop and snaps at once.
                var part = elapsed / duration;
                
                Position = Vector3.Lerp(sourcePosition, targetPosition, part);
                Rotation = Quaternion.Slerp(sourceRotation, targetRotation, part);

                elapsed += Time.deltaTime;
                
                yield return null;
            }

            // Snaps to the exact target, because the last loop step stops short of part 1.
            Position = targetPosition;
            Rotation = targetRotation;

            SetState(targetState);
        }
        
        private void SetState(SwitchState value)
        {
            // onStateChange is raised only on a real change of state.
            if (state != value)
            {
                state = value;
                
                onStateChange.Invoke(value);
            }
        }

        private void InterruptMovement()
        {
            if (moveRoutine != null)
            {
                StopCoroutine(moveRoutine);
                moveRoutine = null;
            }
        }

        private void PlaySound(AudioClip clip)
        {
            audioSource.clip = clip;
            audioSource.Play();
        }
    }
}
