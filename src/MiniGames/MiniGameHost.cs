/*
 * Listens on the EventBus from Awake until OnDestroy for MiniGameAbilityUpdated and keeps at most
 * one game open in current. An update that is not playing closes the open game; a playing one
 * looks the game up by its marker, stops the previous game and starts the new one with the model.
 */
using System.Linq;
using ElteVan.Mimicry.Objects.Interactive.Events;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using UnityEngine;
using Logger = ElteVan.Mimicry.Utility.Logger;

namespace ElteVan.Mimicry.MiniGames
{
    /// <summary>
    /// Opens the view of the mini game the local player starts and closes it when the game ends
    /// or is cancelled.
    /// </summary>
    public class MiniGameHost : MonoBehaviour
    {
        // Inspector

        [SerializeField]
        private MiniGameInfo[] games;

        // Fields

        private readonly Logger logger = Logger.Create<MiniGameHost>();
        private ISubscription subscription;
        private BaseMiniGame current;

        // Methods

        private void Awake()
        {
            subscription = EventBus.Subscribe<MiniGameAbilityUpdated>(OnMiniGameAbilityUpdated);
        }

        private void OnDestroy()
        {
            subscription.Unsubscribe();
        }

        private void OnMiniGameAbilityUpdated(MiniGameAbilityUpdated e)
        {
            var model = e.miniGame;
            if (!model.Playing)
            {
                Close();
                return;
            }

            var game = games.FirstOrDefault(x => x.Marker == model.GameMarker).Game;
            // An unknown marker only logs a warning and returns before Close, so a game already
            // open stays open.
            if (game == null)
            {
                logger.Warn($"No mini game for marker {(model.GameMarker != null ? model.GameMarker.name : "null")}");
                return;
            }

            // Close runs even when the same game is started again, so StartGame always follows
            // StopGame on a game that was running.
            Close();
            current = game;
            current.SetActiveView(true);
            current.StartGame(model);
        }

        private void Close()
        {
            if (current == null)
            {
                return;
            }

            current.StopGame();
            current.SetActiveView(false);
            current = null;
        }
    }
}
