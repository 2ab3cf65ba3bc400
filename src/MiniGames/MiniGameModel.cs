/*
 * Holds the state of the current mini-game: its marker, whether it is playing and whether it has
 * been completed. Completed is stored as an ObscuredBool, and cancelling is allowed only while it
 * is false. CompleteGame leaves Playing set, while CloseGame clears it.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class MiniGameModel : IMiniGameModel
    {
        public MiniGameMarker GameMarker { get; private set; }
        public bool Playing { get; private set; }
        public ObscuredBool Completed { get; private set; }
        public bool CanCancel => !Completed;

        public void SetGameType(MiniGameMarker marker)
        {
            // Changing the type mid-game logs a warning and clears Playing. Completion is then
            // cleared for the new type.
            if (Playing)
            {
                Debug.LogWarning("Trying change game type while playing");
                Playing = false;
            }
            Completed = false;
            GameMarker = marker;
        }

        public void StartGame()
        {
            Completed = false;
            Playing = true;
        }

        public void CompleteGame()
        {
            Completed = true;
        }

        public void CloseGame()
        {
            Completed = true;
            Playing = false;
        }
    }
}
