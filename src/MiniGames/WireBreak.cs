/*
 * One wire in the repair puzzle that can be broken, fixed and clicked. Its own IsActive flag, set
 * by SetActive here rather than the GameObject's active state, means "broken" and drives the
 * LightSource. FixWire shows the fixer piece. Clicks raise OnSelected with this instance, and
 * PlayFailAnimation fires an animator trigger and waits for FailAnimationComplited.
 */
using ElteVan.Mimicry.Objects;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.MiniGames
{
    public class WireBreak : MonoBehaviour, IResettable
    {
        [SerializeField] private Transform wireFixer;
        [SerializeField] private LightSource lightSource;
        [SerializeField] private Button button;
        [SerializeField] private Animator animator;

        public event Action<WireBreak> OnSelected;

        private const string PLAY_ANIMATION_TRIGGER = "PlayAnimation";

        public bool IsActive { get; private set; }
        public bool IsFixed { get; private set; }
        public bool IsFailAnimationPlay { get; private set; }

        private void OnEnable()
        {
            button.onClick.AddListener(Select);
        }

        private void OnDisable()
        {
            // RemoveAllListeners drops every runtime listener on the button, not only Select.
            // OnEnable adds Select back.
            button.onClick.RemoveAllListeners();
        }

        public void Reset()
        {
            lightSource.Reset();
            IsFixed = false;
            // After Reset the wire is intact and unfixed, its light shows the inactive image and
            // the fixer is hidden.
            SetActive(false);

            wireFixer.gameObject.SetActive(false);
        }

        public void SetActive(bool value)
        {
            IsActive = value;
            lightSource.ChangeLightSourceActive(value);
        }

        public void FixWire()
        {
            wireFixer.gameObject.SetActive(true);
            IsFixed = true;
        }

        private void Select()
        {
            OnSelected?.Invoke(this);
        }

        public IEnumerator PlayFailAnimation()
        {
            IsFailAnimationPlay = true;
            animator.SetTrigger(PLAY_ANIMATION_TRIGGER);

            // Waits until FailAnimationComplited clears the flag.
            while (IsFailAnimationPlay)
            {
                yield return new WaitForFixedUpdate();
            }
        }

        public void FailAnimationComplited()
        {
            IsFailAnimationPlay = false;
        }
    }
}
