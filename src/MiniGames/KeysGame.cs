/*
 * Runs a lock mini game in which one of several spawned keys matches the lock and the player drags
 * keys onto it. StartGame clears the previous round, spawns keys through KeysSpawner and
 * subscribes to each key's drag start and drag end. A drop outside the lock animates the key back.
 * A drop on the lock stops updating all keys, moves the key into the lock and plays a progress
 * pop-up before judging it. A match completes and closes the game through the model, while a
 * mismatch puts the key back and lets the keys move again.
 */
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.MiniGames
{
    public class KeysGame : BaseMiniGame
    {
        [SerializeField] private KeysSpawner spawner;
        [SerializeField] private KeysGameSound sound;
        [SerializeField] private MiniGamePopUp popUp;
        [SerializeField] private Image lockImage;
        [SerializeField] private BoxCollider2D lockCollider;

        [SerializeField] private float grabKeyDelay = .25f;
        [SerializeField] private float progressDuration = 5f;

        [SerializeField] private LocalizedString waitTerm;
        [SerializeField] private LocalizedString doneTerm;
        [SerializeField] private LocalizedString failedTerm;

        /// <summary>
        /// Holds every drag subscription of the current keys so that Clear and OnDestroy can detach
        /// them together.
        /// </summary>
        private Subscriptions subscription = new Subscriptions();
        private List<LockerKey> keys = new List<LockerKey>();
        private IMiniGameModel miniGame;

        private LockerKey targetKey;

        private Coroutine checkingCoroutine;



        /// <summary>
        /// Unlike StopGame, this also destroys the spawned keys and drops their subscriptions.
        /// </summary>
        public override void Reset()
        {
            StopAllCoroutines();
            Clear();

            popUp.Hide();
        }

        private void OnDestroy()
        {
            subscription.UnsubscribeAll();
        }

        public override void StopGame()
        {
            StopAllCoroutines();
            popUp.Hide();
        }

        public override void StartGame(IMiniGameModel model)
        {
            miniGame = model;

            popUp.Hide();

            StopAllCoroutines();
            Clear();

            GenerateKeys();
            SetUpdatingKeys(true);
        }

        private void GenerateKeys()
        {
            var info = spawner.GenerateKeysSet();

            keys = info.Keys;
            targetKey = info.TargetKey;
            lockImage.sprite = info.TargetKeyPair.LockSprite;

            foreach (var key in keys)
            {
                // Each loop iteration has its own key variable, so each lambda acts on its own
                // key; the Vector3 arguments are ignored.
                subscription.Add(new DragSubscription(key, (x) => StartDrag(key), (x) => TrySetKey(key)));
            }
        }

        private void StartDrag(LockerKey key)
        {
            // Moving the key to the last sibling draws it above the others while dragged.
            key.transform.SetAsLastSibling();
            sound.PlayGrabKey();
        }

        private void TrySetKey(LockerKey key)
        {
            sound.PlayDropKey();

            // A drop counts as being on the lock only when the key collider's bounds overlap the
            // lock collider's bounds.
            if (lockCollider.bounds.Intersects(key.Bounds))
            {
                // A check still running from an earlier drop is stopped, so only one Checking
                // coroutine drives the pop-up.
                if (checkingCoroutine != null)
                    StopCoroutine(checkingCoroutine);

                checkingCoroutine = StartCoroutine(Checking(key));

                return;
            }

            StartCoroutine(ReturnKey(key));
        }

        private void SetUpdatingKeys(bool updating)
        {
            foreach (var key in keys)
            {
                key.SetUpdating(updating);
            }
        }

        private void Clear()
        {
            // Subscriptions are detached before the keys are destroyed, so no handler stays
            // attached to a destroyed key.
            subscription.UnsubscribeAll();

            foreach (var key in keys)
            {
                Destroy(key.gameObject);
            }

            keys.Clear();
        }

        private IEnumerator ReturnKey(LockerKey key)
        {
            key.SetUpdating(false);

            yield return key.MoveToStartPosition();

            key.SetUpdating(true);
        }

        private IEnumerator Checking(LockerKey key)
        {
            // No key updates while the lock is checked, so no other key can be dragged in the
            // meantime.
            SetUpdatingKeys(false);

            popUp.ClearProgress();
            popUp.SetLocalize(waitTerm);

            yield return key.Move(lockImage.transform.position, grabKeyDelay);

            yield return popUp.FadeIn();

            sound.PlayOpeningLock();
            yield return popUp.StartProgress(progressDuration);

            // Compared by reference with the key the spawner chose as the target.
            bool result = key == targetKey;

            if (result)
            {
                popUp.SetLocalize(doneTerm);
                sound.PlayComplete();
                miniGame.CompleteGame();
                yield return popUp.StartCompleteAnimation(true);

                miniGame.CloseGame();
            }
            else
            {                
                // Snaps the wrong key back to its spawn point before the fail animation plays.
                key.SetStartPosition();
                popUp.SetLocalize(failedTerm);
                sound.PlayFail();
                yield return popUp.StartCompleteAnimation(false);

                yield return FailKey();
            }
        }

        private IEnumerator FailKey()
        {
            yield return popUp.FadeOut();

            SetUpdatingKeys(true);
        }
    }
}
