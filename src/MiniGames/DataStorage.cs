/*
 * Keeps a set of file transforms parented under this object along with a running memory total, and
 * raises OnMemoryChanged whenever a file is added or removed. A file added without an explicit
 * index is placed in the hierarchy by its vertical position relative to the active files already
 * stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class DataStorage : MonoBehaviour
    {
        [SerializeField] private Transform root;
        [SerializeField] private Transform[] emptyLines;

        public decimal Memory { get; private set; }
        public event Action OnMemoryChanged;

        private List<Transform> files = new List<Transform>();

        public void Clear()
        {
            // Only the total and the list are reset here: files keep their parent and no change
            // event is raised.
            Memory = decimal.Zero;
            files.Clear();
        }

        public void AddFile(FileBehaviour file)
        {
            AddFile(file, GetTargetSiblingIndex(file.transform));
        }

        public void AddFile(FileBehaviour file, int siblingIndex)
        {
            // A repeated add is ignored, so a file's memory is counted only once.
            if (!files.Contains(file.transform))
            {
                files.Add(file.transform);
                file.transform.SetParent(transform);
                file.transform.SetSiblingIndex(siblingIndex);
                Memory += file.Memory;
                OnMemoryChanged?.Invoke();
            }
        }

        public void RemoveFile(FileBehaviour file)
        {
            // Unlike AddFile, there is no membership check: the memory is subtracted and the file
            // is reparented to root whether or not it was in the list.
            files.Remove(file.transform);
            file.transform.SetParent(root);
            Memory -= file.Memory;
            OnMemoryChanged?.Invoke();
        }

        public void FillEmptyLines()
        {
            // Only the unused slots get placeholder lines. With 5 lines and 2 files, indices 0 to
            // 2 are shown and 3 to 4 are hidden.
            for (int i = 0; i < emptyLines.Length; i++)
                emptyLines[i].gameObject.SetActive(i < emptyLines.Length - files.Count);
        }

        private int GetTargetSiblingIndex(Transform element)
        {
            // Sorting by ascending y and then taking the first with greater y finds the nearest
            // stored file above the element. The element goes just after that file, or at index 0
            // when no file is above it.
            var elementAbove = files
                .Where(x => x.gameObject.activeSelf)
                .OrderBy(x => x.position.y)
                .FirstOrDefault(x => x.position.y > element.position.y);

            return elementAbove ? elementAbove.GetSiblingIndex() + 1 : 0;
        }
    }
}
