/*
 * Click-order mini game. StartGame builds a level from two random parts, spawns one clamp button
 * per spawn point and numbers TargetCount of them in a random order. The player must click the
 * numbered buttons from 1 upward. A wrong click renumbers the buttons and starts over, and
 * reaching the last number completes the game through the view. StartGame itself does not call
 * Clear; Reset and StopGame remove the buttons, handlers and level parts.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class PowerOffRoverGame : BaseMiniGame
    {
        [SerializeField] private PowerOffRoverSpawner spawner;
        [SerializeField] private PowerOffRoverSound sound;
        [SerializeField] private PowerOffRoverView view;
        [SerializeField] private PowerOffRoverLevel level;
        private IMiniGameModel miniGame;
        private Subscriptions subscriptions = new Subscriptions();
        private ClampButtonsLevelData currentLevelData;
        private List<ClampButton> spawned = new List<ClampButton>();
        /// <summary>
        /// Number of buttons that must be clicked in order, copied from the level data.
        /// </summary>
        private int targetIndex;
        /// <summary>
        /// Index that the next correct click must carry; it also counts the correct clicks made so
        /// far.
        /// </summary>
        private int lastClickedIndex;

        public override void Reset()
        {
            Clear();
        }

        public override void StopGame()
        {
            Reset();
        }

        public override void StartGame(IMiniGameModel model)
        {
            miniGame = model;
            SelectLevel();
            spawned = spawner.Spawn(currentLevelData);
            targetIndex = currentLevelData.TargetCount;
            view.ToDefault();
            foreach ( var button in spawned )
            {
                // The lambda captures the loop variable, which C# gives a fresh copy on each
                // foreach iteration, so each handler reports its own button.
                subscriptions.Add(new ClickableSubscription(button, () => ButtonClicked(button)));
            }

            Shuffle();
        }

        private void SelectLevel()
        {
            currentLevelData = level.CreateLevel();
        }

        private void Shuffle()
        {
            int index = 0;
            // Buttons that are not among the TargetCount returned here keep Index -1 from
            // Initialize or ToDefault.
            foreach (var clampButton in spawned.RandomFisherYates(currentLevelData.TargetCount))
            {
                clampButton.Index = index;
                index++;
            }
        }

        private void Clear()
        {
            StopAllCoroutines();
            subscriptions.UnsubscribeAll();
            foreach ( var button in spawned )
            {
                Destroy(button.gameObject);
            }
            spawned.Clear();
            level.ClearLevel();
            currentLevelData = default;
            lastClickedIndex = 0;
        }

        private void ButtonClicked( ClampButton button )
        {
            sound.PlayButtonClick();
            // Clicking an unnumbered button, or one ahead of the expected number, restarts the
            // level; clicking an already selected button (a lower index) does nothing beyond the
            // click sound.
            if (button.Index == -1 || button.Index > lastClickedIndex)
            {
                RestartLevel();
                sound.PlayFail();
                return;
            }
            
            if (button.Index == lastClickedIndex)
            {
                lastClickedIndex++;
                button.Select();
                sound.PlaySelection();
                // With TargetCount 3, clicks on indices 0, 1 and 2 raise lastClickedIndex to 3 and
                // start Complete.
                if (lastClickedIndex == targetIndex)
                {
                    StartCoroutine( Complete() );
                }
            }
        }

        private void RestartLevel()
        {
            lastClickedIndex = 0;
            foreach ( var button in spawned )
            {
                button.ToDefault();
            }
            Shuffle();
        }

        private IEnumerator Complete()
        {
            miniGame.CompleteGame();
            sound.PlayComplete();
            yield return view.Complete();
            miniGame.CloseGame();
        }
    }
}
