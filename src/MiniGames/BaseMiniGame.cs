/*
 * Base class for mini-games: subclasses implement Reset and StartGame, and they may override
 * StopGame and OnActiveChanged. SetActiveView turns every object in activate on or off, then
 * passes the same value to OnActiveChanged.
 */
using ElteVan.Mimicry.Objects;
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public abstract class BaseMiniGame : MonoBehaviour, IMiniGame, IResettable
    {
        [SerializeField]
        private GameObject[] activate;

        public abstract void Reset();
        public abstract void StartGame(IMiniGameModel model);
        public virtual void StopGame()
        {
        }

        public void SetActiveView(bool active)
        {
            foreach (var a in activate)
            {
                a.SetActive(active);
            }
            OnActiveChanged(active);
        }
        
        public virtual void OnActiveChanged(bool active)
        {
            
        }
    }
}
