/*
 * Asset holding one list of spin instructions. The game picks such an asset and reads its entries
 * through GetSpinInstructions, which returns a new array.
 */
using System.Linq;
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    [CreateAssetMenu(fileName = nameof(CloseMeteoriteDataSet), menuName = "Mimicry/MiniGames/CloseMeteoriteDataSet")]
    public class CloseMeteoriteDataSet : ScriptableObject
    {
        [SerializeField] private SpinInstructionData[] instructionsData;
        
        public SpinInstructionData[] GetSpinInstructions()
        {
            return instructionsData.ToArray();
        }
        
        /// <summary>
        /// Runs in the editor when the asset changes. Any Both entry is changed to Clockwise and an
        /// error is logged, because SpinInstruction.SetSpins counts only Clockwise or
        /// CounterClockwise turns.
        /// </summary>
        private void OnValidate()
        {
            if (instructionsData != null)
            {
                for (int i = 0; i < instructionsData.Length; i++)
                {
                    if (instructionsData[i].SpinDirection == SpinDirection.Both)
                    {
                        instructionsData[i].SpinDirection = SpinDirection.Clockwise;
                        Debug.LogError("SpinDirection == " + nameof(SpinDirection.Both) + " не поддерживается");
                    }
                }
            }
        }
    }
}
