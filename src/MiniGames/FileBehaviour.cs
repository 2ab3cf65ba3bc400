/*
 * Draggable file that carries a memory size and tracks which data storages its trigger overlaps.
 * Tracking and lookup work only after SetValue has given the file a size, and overlaps are
 * recorded only while updating is on.
 */
using ElteVan.Mimicry.Utility.Extensions;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class FileBehaviour : UIDragging, IFillingGameSample
    {
        [SerializeField]
        private TextMeshProUGUI memoryText;
        private bool initialized;

        public decimal Memory { get; private set; }

        private List<DataStorage> storages = new List<DataStorage>();

        public void SetValue(decimal memory)
        {
            Memory = memory;
            // The label shows the raw decimal with a kb suffix, for example "12.5 kb".
            memoryText.text = $"{Memory} kb";
            initialized = true;
        }

        public void ClearStorages()
        {
            // Drops every recorded overlap, including any whose exit was missed while updating was
            // off.
            storages.Clear();
        }

        private void OnTriggerEnter2D(Collider2D collision)
        {
            if (initialized && Updating)
            {
                if (collision.gameObject.TryGetComponent<DataStorage>(out var storage))
                    storages.Add(storage);
            }
        }

        private void OnTriggerExit2D(Collider2D collision)
        {
            if (initialized && Updating)
            {
                if (collision.gameObject.TryGetComponent<DataStorage>(out var storage))
                    storages.Remove(storage);
            }
        }

        public bool TryGetNearestStorage(out DataStorage storage)
        {
            if (initialized && storages.Count > 0)
            {
                // Returns the nearest of the overlapped storages.
                storage = storages.GetNearest(transform.position);
                return true;
            }

            storage = null;
            return false;
        }
    }
}
