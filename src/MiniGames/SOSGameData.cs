/*
 * Asset describing one Morse level: the text to play, the track duration, the lengths of symbol
 * and word gaps, and a tolerance value named Infelicity. SendSOS picks one of these at random for
 * each attempt.
 */
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    [CreateAssetMenu(fileName = "SOSGameData", menuName = "Minigames/SOSGameData", order = 1)]
    public class SOSGameData : ScriptableObject
    {
        [field: SerializeField]
        public string TrackText {get; private set; }
        [field: SerializeField]
        public float TrackDuration {get; private set; }
        [field: SerializeField]
        public float SymbolSpaceLength {get; private set; }
        [field: SerializeField]
        public float WordSpaceLength {get; private set; }
        [field: SerializeField]
        public float Infelicity {get; private set; }
    }
}
