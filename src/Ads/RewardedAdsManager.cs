/*
 * Periodically offers the player a timed gold reward that plays a rewarded ad when clicked.
 * EnableOffers restarts the chain: Init waits for the ads manager and checks the config flag, then
 * OfferRoutine loops once per offerInterval. Each pass, UpdateCurrentPlacement looks up the side
 * placement through UserService and fills _currentPlacement and _currentReward, which the loop
 * reads only after that task completes. TimerOfferView then shows the amount, and a click sends
 * the placement to AdsManager.ShowRewardedAd. When RewardOfferSuccess is found set, it is cleared
 * and the next offer waits an extra afterSuccessDelay.
 */
using System.Linq;
using System.Threading.Tasks;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Seasons.Rewards;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.User.Settings;
using ElteVan.Mimicry.Utility;
using PlayFab.ClientModels;
using UnityEngine;

namespace ElteVan.Mimicry.Ads
{
    public class RewardedAdsManager : SceneSingleton<RewardedAdsManager>
    {
        [SerializeField]
        private TimerOfferView timerOfferView;
        
        /// <summary>
        /// Extra seconds added after the interval wait when the last offer succeeded, so an
        /// interval of 60 gives 60 + 40 = 100 seconds before that offer.
        /// </summary>
        [SerializeField]
        private float afterSuccessDelay = 40f;

        /// <summary>
        /// Both fields are set together or both left null by UpdateCurrentPlacement.
        /// </summary>
        private AdPlacementDetails _currentPlacement;
        private SeasonReward _currentReward;

        private static AdsManager AdsManager => GameManager.Instance.AdsManager;
        
        public void EnableOffers()
        {
            // Stopping first means repeated calls never leave two offer loops running at once.
            StopAllCoroutines();
            
            StartCoroutine(Init());
        }

        private System.Collections.IEnumerator Init()
        {
            yield return new WaitUntil(() => AdsManager.IsInitialized);

            if (!AdsManager.AdsConfig.rewardOfferEnabled)
            {
                yield break;
            }

            // Clears any earlier success so the first offer does not get the extra delay.
            AdsManager.RewardOfferSuccess = false;
            
            StartCoroutine(OfferRoutine());
        }

        private System.Collections.IEnumerator OfferRoutine()
        {
            while (enabled)
            {
                yield return new WaitForSeconds(AdsManager.AdsConfig.offerInterval);

                // The flag is rechecked each pass, so turning the offer off ends the loop until
                // EnableOffers is called again.
                if (!AdsManager.AdsConfig.rewardOfferEnabled)
                {
                    yield break;
                }

                // On the first launch, offers are held back until the character menu has been
                // opened at least twice, and the pass just waits another interval.
                if (SettingsManager.Instance.LaunchCount == 1 &&
                    GameManager.Instance.CharacterMenuOpenCount < 2)
                {
                    continue;
                }
                
                if (AdsManager.RewardOfferSuccess)
                {
                    AdsManager.RewardOfferSuccess = false;
                    
                    yield return new WaitForSeconds(afterSuccessDelay);
                }

                // An offer is only shown once a rewarded ad is ready to play.
                yield return new WaitUntil(() => AdsManager.RewardedIsLoaded());

                // A coroutine cannot await a Task, so the lookup is polled until it completes.
                var updateCurrentPlacementTask = UpdateCurrentPlacement();
                
                yield return new WaitUntil(() => updateCurrentPlacementTask.IsCompleted);

                // Null here means the lookup failed or found no supported reward, so the next
                // attempt comes after another interval.
                if (_currentPlacement == null || _currentReward == null)
                {
                    continue;
                }

                logger.Log("Offer shown:", _currentPlacement.RewardName, _currentPlacement.PlacementViewsRemaining);
                
                // Resumes once the view's timer runs out, it is clicked, or it is closed.
                yield return timerOfferView.Show(_currentReward.amount, AdsManager.AdsConfig.offerDuration);
                
                if (timerOfferView.WasClicked)
                {
                    AdsManager.ShowRewardedAd(_currentPlacement);
                }
                else
                {
                    logger.Log("Offer expired");
                }
            }
        }

        /// <summary>
        /// Resets both fields, then sets them only when the placement exists, has a reward name,
        /// and that name parses to exactly one gold reward. Any exception, including
        /// SingleOrDefault finding several rewards, is logged and leaves them null.
        /// </summary>
        private async Task UpdateCurrentPlacement()
        {
            try
            {
                _currentPlacement = null;
                _currentReward = null;
                
                var adPlacements = await UserService.AdPlacements.GetValue();
                var currentPlacement = adPlacements.FirstOrDefault(p => p.PlacementName == "reward_offer_placement_side");

                if (currentPlacement == null)
                {
                    logger.Warn("Offer is not found:", "reward_offer_placement_side");
                    return;
                }

                // A null reward name means the placement has no views left until it resets.
                if (currentPlacement.RewardName == null)
                {
                    logger.Warn("Offer is not available, reset in (min):", currentPlacement.PlacementViewsResetMinutes);
                    return;
                }
                
                var reward = SeasonReward.Parse(currentPlacement.RewardName).SingleOrDefault();
                
                if (reward == null || reward.type != RewardType.Gold)
                {
                    logger.Warn("Offer reward is not supported", currentPlacement.RewardName);
                    return;
                }

                _currentPlacement = currentPlacement;
                _currentReward = reward;
            }
            catch (System.Exception exception)
            {
                logger.Error(exception);
            }
        }
    }
}
