/*
 * Slides the task panel sideways by deltaWidth on each button click, or on the TaskPanel input
 * action on standalone, toggling between its starting and offset positions. Each slide
 * interpolates over moveDuration. When it finishes, it swaps the start and end positions and turns
 * the button 180 degrees, so the next slide goes back. In deathmatch the panel turns itself off.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Audio;
using ElteVan.Mimicry.Audio.Events;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.UI.Input;
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;

namespace ElteVan.Mimicry.UI.Game.Tasks
{
    public class TaskPanelMove : MonoBehaviour
    {
        [SerializeField]
        private Button moveButton;
        [SerializeField]
        private float deltaWidth;
        [SerializeField]
        private float moveDuration;

        private RectTransform rectTransform;
        private RectTransform buttonRectTransform;
        private bool shown = true;
        private Vector2 startPosition;
        private Vector2 endPosition;

        private ISubscription buttonSubscription;

        // Unity methods.
        private void Awake()
        {
            rectTransform = GetComponent<RectTransform>();
            buttonRectTransform = moveButton.GetComponent<RectTransform>();

            startPosition = rectTransform.anchoredPosition;
            // The offset position lies deltaWidth to the left, so a deltaWidth of 300 from x = 0
            // gives x = -300.
            endPosition = new Vector2(startPosition.x - deltaWidth, startPosition.y);

            buttonSubscription = moveButton.onClick.Subscribe(MoveButtonClick);
        }
        private void OnEnable()
        {
            if (GameModeObjectsManager.IsDeathmatch)
            {
                gameObject.SetActive(false);
            }
        }
        private void Update()
        {
            if (GameManager.Instance.Platform == Utility.Platform.Standalone)
            {
                if (RewiredController.GetButtonUp("TaskPanel"))
                {
                    MoveButtonClick();
                    EventBus.Dispatch(new SoundRequested(Sound.ButtonSmall));
                }
            }
        }
        private void OnDisable()
        {
            // Start and end are swapped only after a slide finishes, so this snaps an interrupted
            // slide back to where it began. It also sets the button angle from shown.
            rectTransform.anchoredPosition = startPosition;
            buttonRectTransform.localEulerAngles = new Vector3(0, 0, shown ? 0 : 180);
        }
        private void MoveButtonClick()
        {
            StartCoroutine(Move());
        }
        private IEnumerator Move()
        {
            float counter = 0f;
            // With moveDuration 0.5 at 60 frames a second, the slide takes about 30 frames. The
            // last step can push t past 1, which Lerp clamps, and the end position is then set
            // exactly.
            while (counter < moveDuration)
            {
                counter += Time.deltaTime;
                rectTransform.anchoredPosition = Vector2.Lerp(startPosition, endPosition, counter / moveDuration);

                yield return null;
            }

            shown = !shown;
            rectTransform.anchoredPosition = endPosition;
            buttonRectTransform.Rotate(0f, 0f, 180f);

            Vector2 temp = startPosition;
            startPosition = endPosition;
            endPosition = temp;
        }
        private void OnDestroy()
        {
            buttonSubscription.Unsubscribe();
        }
    }
}
