/*
 * An empty asset type whose instances, created from the Mimicry menu, identify a game type through
 * MiniGameModel.GameMarker.
 */
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    [CreateAssetMenu(fileName = "MiniGame", menuName = "Mimicry/MiniGames/MiniGame")]
    public class MiniGameMarker : ScriptableObject
    {
        
    }
}
