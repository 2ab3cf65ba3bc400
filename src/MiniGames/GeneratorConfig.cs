/*
 * Asset holding the order of button indexes the player must press in the generator puzzle.
 */
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    [CreateAssetMenu(fileName = "GeneratorConfig", menuName = "Mimicry/MiniGames/GeneratorConfig")]
    public class GeneratorConfig : ScriptableObject
    {
        [field: SerializeField] public int[] Sequence { get; private set; }
    }
}
