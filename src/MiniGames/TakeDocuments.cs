/*
 * Runs the document-sorting minigame. The spawner creates valid documents, wrong documents and
 * props, and each one is made draggable. Dropping a document on the documents place either accepts
 * it or pushes it back out. Accepted documents are pulled into the place, counted on a row of
 * images and hidden. Reaching successCount completes the game, plays the success sounds and popup,
 * and then closes it. StartGame does not destroy earlier documents or clear subscriptions; only
 * Reset does that.
 */
using System.Collections;
using System.Collections.Generic;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace ElteVan.Mimicry.MiniGames
{
    public class TakeDocuments : BaseMiniGame
    {
        [SerializeField] private MiniGamePopUp popUp;
        [SerializeField] private DocumentsSpawner spawner;
        [SerializeField] private DocumentsPlace documentsPlace;
        [SerializeField] private float pushForce;
        [SerializeField] private int successCount;
        [SerializeField] private LocalizedString successLevelString;

        [Header("Sound")] 
        [SerializeField] private float successClipDelay;
        [SerializeField] private AudioSource audioSource;
        [SerializeField] private AudioClip successClip;
        [SerializeField] private AudioClip folderClip;
        [SerializeField] private AudioClip setDocument;
        [SerializeField] private AudioClip drop;
        [Header("Counter")] 
        [SerializeField] private Image[] counterImages;

        private Dictionary<Document, bool> documents = new();
        private Subscriptions subscription = new();
        private int currentCount;
        private IMiniGameModel miniGame;


        public override void Reset()
        {
            StopAllCoroutines();
            subscription.UnsubscribeAll();
            DestroyDocuments();
            currentCount = 0;
            UpdateCounter();
        }

        public override void StopGame()
        {
            Reset();
        }

        public override void StartGame(IMiniGameModel model)
        {
            miniGame = model;
            StopAllCoroutines();
            popUp.Hide();
            currentCount = 0;
            UpdateCounter();
            documents = spawner.Spawn();
            foreach (var doc in documents.Keys)
            {
                doc.Initialize(documents[doc]);
                doc.SetUpdating(true);
                // The two non-null callbacks route to TrySetDocument and SelectDocument. Each
                // lambda captures its own doc from the foreach.
                subscription.Add(new DragSubscription(doc, null, delegate
                {
                    TrySetDocument(doc);
                }, null, delegate
                {
                    SelectDocument(doc);
                }));
            }
        }

        private void SelectDocument(Document document)
        {
            // Moving the item to the last sibling draws it above the others while dragged.
            document.transform.SetAsLastSibling();
        }

        private void TrySetDocument(Document document)
        {
            // The drop sound plays on every call, even when the document lands away from the
            // place.
            audioSource.PlayOneShot(drop);
            if (documentsPlace.IsDocumentCollide(document))
            {
                // Wrong documents, props and any document missing from the dictionary are pushed
                // away instead of accepted.
                if (documents.TryGetValue(document, out var isValid) && isValid)
                {
                    StartCoroutine(SettingDocument(documentsPlace, document));
                }
                else
                {
                    // The direction points from the place's centre to the document, so the push
                    // carries it outward. Because its length is one, the resulting velocity equals
                    // pushForce.
                    var direction = (document.transform.position - documentsPlace.transform.position).normalized;
                    document.Push(direction, pushForce);
                }
            }
        }

        private void DestroyDocuments()
        {
            // Destroys every spawned object, including those already hidden after being placed,
            // then replaces the dictionary.
            if (documents.Keys.Count > 0)
            {
                foreach (var element in documents.Keys)
                {
                    Destroy(element.gameObject);
                }

                documents = new Dictionary<Document, bool>();
            }
        }

        public void UpdateCounter()
        {
            var currentValue = currentCount;
            // Caps the shown count at the number of images and logs an error instead of indexing
            // past the array.
            if (currentValue > counterImages.Length)
            {
                currentValue = counterImages.Length;
                Debug.LogError("Count cant be greater than max value");
            }
            // Image i-1 is shown when i <= count, so a count of 2 with five images shows the first
            // two and hides the other three.
            for (var i = 1; i <= counterImages.Length; i++)
            {
                counterImages[i - 1].gameObject.SetActive(i <= currentValue);
            }
        }

        private IEnumerator SettingDocument(DocumentsPlace place, Document document)
        {
            // The count rises as soon as a document is accepted, before the grab animation. The
            // local copy keeps this coroutine's own number, so two quick drops get 1 and 2.
            var placedCount = ++currentCount;
            UpdateCounter();
            // Turning Updating off stops the document's trigger tracking while it is being
            // grabbed.
            document.SetUpdating(false);
            audioSource.PlayOneShot(setDocument);
            yield return place.GrabElement(document);
            document.gameObject.SetActive(false);
            // Because this is exact equality, only the drop that reaches successCount finishes the
            // game; later accepted drops do not.
            if (placedCount == successCount)
            {
                miniGame.CompleteGame();
                audioSource.PlayOneShot(folderClip);
                yield return new WaitForSeconds(successClipDelay);
                audioSource.PlayOneShot(successClip);
                yield return Complete();
                miniGame.CloseGame();
            }
        }
        
        private IEnumerator Complete()
        {
            popUp.ClearProgress();
            popUp.SetLocalize(successLevelString);
            yield return popUp.FadeIn();
            yield return popUp.StartCompleteAnimation(true);
        }
    }
}
