/*
 * Shows shared task progress as a row of colored markers, rebuilt on every CommonProgressUpdated
 * event. Each update destroys the old markers and creates one per task needed for victory:
 * completed ones first, then in-progress ones, then default ones. The background image shows only
 * while there are markers. The panel turns itself off in deathmatch, and Reset clears it between
 * rounds.
 */
using UnityEngine;
using ElteVan.Mimicry.Game.Tasks;
using ElteVan.Mimicry.Game.Phases.Events;
using ElteVan.Mimicry.Utility.Events;
using UnityEngine.UI;
using ElteVan.Mimicry.Objects;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.Utility.Extensions;

namespace ElteVan.Mimicry.UI.Game.Tasks
{
    public class CommonProgressPanel : MonoBehaviour, IResettable
    {
        private readonly Subscriptions subscriptions = new Subscriptions();
        [SerializeField]
        private Image commonProgressItemPrefab;

        private Image imageBackground;
        private TaskManager TaskManager => TaskManager.Instance;

        // Unity methods.
        private void Awake()
        {
            imageBackground = GetComponent<Image>();
            subscriptions.Add(EventBus.Subscribe<CommonProgressUpdated>(UpdateProgress));

            // The panel starts with no markers and a hidden background until the first progress
            // event arrives.
            Clear(); // Initialization.
        }
        private void OnEnable()
        {
            if (GameModeObjectsManager.IsDeathmatch)
            {
                gameObject.SetActive(false);
            }
        }
        private void UpdateProgress(CommonProgressUpdated args)
        {
            int halfCompletedTaskCount = args.halfCompletedTaskCount;
            int completedTaskCount = args.completedTaskCount;
            int victoryTaskCount = args.victoryTaskCount;

            // Clearing first stops markers from piling up across updates. The background is
            // enabled only when victoryTaskCount is positive.
            Clear(victoryTaskCount);
            for (int i = 0; i < victoryTaskCount; i++)
            {
                Image image = Instantiate(commonProgressItemPrefab, gameObject.transform);

                // Counters are used up in order. With 5 victory tasks, 2 completed and 1 half
                // completed, the markers read completed, completed, processing, default, default.
                // Counts beyond victoryTaskCount are never shown.
                if (completedTaskCount > 0)
                {
                    // The task is completed.
                    image.color = TaskManager.CompletedTaskColor;
                    completedTaskCount--;
                }
                else if (halfCompletedTaskCount > 0)
                {
                    // The task is processed.
                    image.color = TaskManager.ProcessingTaskColor;
                    halfCompletedTaskCount--;
                }
                else
                {
                    // The default list item.
                    image.color = TaskManager.DefaultTaskColor;
                }
            }
        }
        private void Clear(int taskCount = 0)
        {
            imageBackground.enabled = taskCount > 0;
            gameObject.DestroyChildren();
        }
        private void OnDestroy()
        {
            subscriptions.UnsubscribeAll();
        }

        // IResettable.
        public void Reset()
        {
            // Skips clearing when Awake has not yet cached the background image, since Clear
            // dereferences it.
            if (imageBackground)
            {
                Clear();
            }
        }
    }
}
