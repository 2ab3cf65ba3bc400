/*
 * Hosts the electric-box repair mini-game. StartGame activates one random RepairElectricBoxLevel.
 * The end event of every level, subscribed while this component is enabled, drives the result. A
 * success reports completion, plays the level's success animation and then closes the game. A
 * failure plays the fail animation, which also re-deals the broken wires, and the game continues.
 */
using System.Collections;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using UnityEngine;
using Subscriptions = ElteVan.Mimicry.Utility.Events.Subscriptions.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;

namespace ElteVan.Mimicry.MiniGames
{
    public class RepairElectricBox : BaseMiniGame
    {
        [SerializeField] private RepairElectricBoxView view;
        [SerializeField] private RepairElectricBoxLevel[] repairElectricBoxLevels;

        private Subscriptions subscriptions = new Subscriptions();

        private IMiniGameModel miniGame;
        private RepairElectricBoxLevel currentLevel;

        public override void Reset()
        {
            // The null-conditional call lets Reset run before any game has started.
            currentLevel?.Reset();
            currentLevel = null;
        }

        private void OnEnable()
        {
            subscriptions.Add(new ElectricBoxLevelsSubscription(repairElectricBoxLevels, OnLevelEnd));
        }

        private void OnDisable()
        {
            subscriptions.UnsubscribeAll();
        }

        public override void StartGame(IMiniGameModel model)
        {
            miniGame = model;

            currentLevel = repairElectricBoxLevels.Random();
            currentLevel.StartLevel();
        }

        public override void StopGame()
        {
            // StopLevel halts the level's coroutines and hides it before Reset clears it.
            currentLevel?.StopLevel();
            Reset();
        }

        private void OnLevelEnd(bool succesfull)
        {
            // A result animation that is still running is stopped first, so two never overlap.
            StopAllCoroutines();
            StartCoroutine(ResultAnimation(succesfull));
        }

        private IEnumerator ResultAnimation(bool succesfull)
        {
            if (succesfull)
            {
                miniGame.CompleteGame();

                yield return currentLevel.PlaySuccessAnimation();

                miniGame.CloseGame();
            }
            else
            {
                yield return currentLevel.PlayFailAnimation();
            }
        }
    }
}
