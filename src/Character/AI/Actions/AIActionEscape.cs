/*
 * Reads the game phase stored on the current Photon room and hands the brain over to the matching
 * escape state. During the Gate phase it picks the space gate route when the current scene is
 * Space.
 */
using Opsive.UltimateCharacterController.Character.Abilities.AI;
using UnityEngine;
using ElteVan.Mimicry.Utility;
using Opsive.UltimateCharacterController.Character.Abilities;
using Photon.Pun;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Game.Levels;
using ElteVan.Mimicry.Game.Phases;
using ElteVan.Mimicry.Photon;

namespace ElteVan.Mimicry.Character.AI.Actions
{
    public class AIActionEscape : AIAction
    {
        public override void PerformAction()
        {
            GamePhase gamePhase = PhotonNetwork.CurrentRoom.GetGamePhase();
            // Phases other than Hatch and Gate leave the brain in its current state.
            switch (gamePhase)
            {
                case GamePhase.Hatch:
                    _brain.TransitionToState("HatchEscape");
                    break;
                case GamePhase.Gate:
                    _brain.TransitionToState(GameManager.Instance.LevelManager.CurrentScene == SceneType.Space ? "SpaceGate" : "GateEscape");
                    break;
            }
        }
    }
}
