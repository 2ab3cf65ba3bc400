/*
 * Shows a reward icon and the XP amount when a PlayerRewarded event arrives, then hides both after
 * delay seconds of real time. A new reward replaces the text and restarts the timer through the
 * stored coroutine handle.
 */
using System.Collections;
using ElteVan.Mimicry.User.PlayFab.Data;
using ElteVan.Mimicry.User.PlayFab.Events;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Game.Character
{
    public class RewardPanel : MonoBehaviour
    {
        [SerializeField] private Image iconImage;
        [SerializeField] private TMP_Text amountText;
        [SerializeField] private float delay;
        
        private readonly Subscriptions subscriptions = new Subscriptions();
        private Coroutine showRoutine;

        private void Awake()
        {
            Hide();

            subscriptions.Add(EventBus.Subscribe<PlayerRewarded>( (PlayerRewarded e) =>
                   {
                       Show(e.reward);     
                   } ));
        }

        private void Show(PlayerReward reward)
        {
            iconImage.gameObject.SetActive(true);
            // Positive XP gets a plus sign, and other values print as they are. For example, 25
            // gives "+25", −10 gives "-10" and 0 gives "0".
            amountText.text = reward.xp > 0 ? $"+{reward.xp}" : $"{reward.xp}";
            amountText.gameObject.SetActive(true);

            if (showRoutine != null)
            {
                StopCoroutine(showRoutine);
            }
            
            showRoutine = StartCoroutine(ShowRoutine());
        }

        private IEnumerator ShowRoutine()
        {
            // The realtime wait ignores Time.timeScale, so the panel still hides while the game is
            // paused at scale 0.
            yield return new WaitForSecondsRealtime(delay);
            
            Hide();
        }

        private void Hide()
        {
            iconImage.gameObject.SetActive(false);
            amountText.gameObject.SetActive(false);
        }

        private void OnDestroy()
        {
            subscriptions.UnsubscribeAll();
        }
    }
}
