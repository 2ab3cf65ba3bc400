/*
 * Reports true when the room's current game phase is one of the configured phases, but only after
 * a random delay has passed since the last phase change. The phase is read from the room on state
 * entry and then kept current by room property updates.
 */
using System.Linq;
using ElteVan.Mimicry.Game.Phases;
using ElteVan.Mimicry.Photon;
using ExitGames.Client.Photon;
using Photon.Pun;
using UnityEngine;

namespace ElteVan.Mimicry.Character.AI.Decisions
{
    public class AIDecisionActiveGamePhase : AIDecision
    {
        [SerializeField] private GamePhase[] gamePhases;
        [SerializeField] private float minDelay;
        [SerializeField] private float maxDelay;
        
        private GamePhase _currentGamePhase;

        private float _timeChangePhase;
        private float _delay;

        public override bool Decide()
        {
            // For example, a phase change at 10 s with a 2 s delay gives false until 12 s.
            if (_timeChangePhase + _delay > Time.time)
            {
                return false;
            }
            
            return gamePhases.Contains(_currentGamePhase);
        }

        public override void OnRoomPropertiesUpdate(Hashtable changedProps)
        {
            if (changedProps.TryGetGamePhase(out var gamePhase))
            {
                _currentGamePhase = gamePhase;
                _timeChangePhase = Time.time;
            }
        }

        public override void OnEnterState()
        {
            base.OnEnterState();
            
            // Each state entry re-reads the phase and draws a new delay between minDelay and
            // maxDelay.
            _currentGamePhase = PhotonNetwork.CurrentRoom.GetGamePhase();
            _delay = UnityEngine.Random.Range(minDelay, maxDelay);
        }
    }
}
