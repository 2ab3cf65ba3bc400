/*
 * Runs a drag-and-drop puzzle in which spawned files start in one storage and must be moved until
 * the target storage holds exactly the spawner's target memory. The files dictionary maps each
 * file to the storage it sits in. Subscriptions hold the drag callbacks so that ClearFiles can
 * detach them before destroying the files. During a drag the other files stop updating. On drop
 * the file goes to the nearest storage, or back to its old slot, and the progress view refreshes.
 */
using System.Collections;
using System.Collections.Generic;

using ElteVan.Mimicry.Utility.Events.Subscriptions;

using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class CopyDataGame : BaseMiniGame
    {
        [SerializeField]
        private FilesSpawner spawner;

        [SerializeField]
        private CopyDataGameView view;

        [SerializeField]
        private CopyDataGameSound sound;

        [SerializeField]
        private DataStorage startStorage;

        [SerializeField]
        private DataStorage targetStorage;

        [SerializeField]
        private Transform root;

        private Subscriptions subscriptions = new Subscriptions();

        private Dictionary<FileBehaviour, DataStorage> files = new Dictionary<FileBehaviour, DataStorage>();

        private IMiniGameModel miniGame;

        /// <summary>
        /// The total the target storage must match exactly; decimal avoids binary rounding in the
        /// equality test.
        /// </summary>
        private decimal targetMemory;

        /// <summary>
        /// The dragged file's sibling index when the drag started, used to put the file back in the
        /// same place if it is dropped away from every storage.
        /// </summary>
        private int currentSiblingIndex;

        public override void Reset()
        {
            StopAllCoroutines();
           
            ClearFiles();
        }

        public override void StopGame()
        {
            StopAllCoroutines();
        }

        public override void StartGame(IMiniGameModel model)
        {
            miniGame = model;

            StopAllCoroutines();
            ClearFiles();

            foreach (var file in spawner.Spawn(out targetMemory))
            {
                files.Add(file, startStorage);
                startStorage.AddFile(file, 0);
                // Each lambda captures this iteration's own file variable, so each subscription
                // reports its own file.
                subscriptions.Add(new DragSubscription(file, x => StartDrag(file), x => EndDrag(file)));
            }

            FillEmptyLines();

            view.ToDefault();
            view.SetMaxValue(targetMemory);
            view.SetValue(targetStorage.Memory);
            SetUpdatingFiles(true);
        }

        private void CheckComplete()
        {
            // Example: with target 8, moving files of 5 and 3 completes; moving 5 and 5 gives 10,
            // plays the error sound, and a file must be dragged back out.
            if(targetStorage.Memory == targetMemory)
            {
               StopAllCoroutines();
               StartCoroutine(Complete());
            }
            else if(targetStorage.Memory > targetMemory)
            {
                sound.PlayError();
            }
        }

        private void StartDrag(FileBehaviour file)
        {
            currentSiblingIndex = file.transform.GetSiblingIndex();
            SetUpdatingFiles(false, file);
            files.TryGetValue(file, out var currentStorage);
            currentStorage.RemoveFile(file);
            currentStorage.FillEmptyLines();

            view.SetValue(targetStorage.Memory);
            sound.PlayGrabFile();
        }

        private void EndDrag(FileBehaviour file)
        {
            SetUpdatingFiles(true, file);
            sound.PlayDropFile();
            if (file.TryGetNearestStorage(out var storage))
            {
                files[file] = storage;
                storage.AddFile(file);
                storage.FillEmptyLines();
                CheckComplete();
            }
            else
            {
                files.TryGetValue(file, out var currentStorage);
                // With no nearest storage, the file goes back into the storage it was dragged
                // from, at its old sibling index.
                currentStorage.AddFile(file, currentSiblingIndex);
                currentStorage.FillEmptyLines();
            }

            view.SetValue(targetStorage.Memory);
        }

        private void ClearFiles()
        {
            // Callbacks are detached before the files are destroyed, so no drag callback runs for
            // a destroyed file.
            subscriptions.UnsubscribeAll();

            foreach(var fileImage in files.Keys)
            {
                Destroy(fileImage.gameObject);
            }

            startStorage.Clear();
            targetStorage.Clear();
            files.Clear();
        }

        private void SetUpdatingFiles(bool updating, FileBehaviour except = null)
        {
            foreach (var file in files.Keys)
            {
                if(file != except)
                {
                    file.SetUpdating(updating);
                }
            }
        }

        private void FillEmptyLines()
        {
            startStorage.FillEmptyLines();
            targetStorage.FillEmptyLines();
        }

        private IEnumerator Complete()
        {
            miniGame.CompleteGame();
            sound.PlayComplete();
            SetUpdatingFiles(false);
            yield return view.Complete();
            miniGame.CloseGame();
            Reset();
        }
    }
}
