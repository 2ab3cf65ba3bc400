/*
 * Shows the instruction list and the completion popup for the spin mini-game. SetInstructions
 * pairs each SpinInstruction object with the view at the same index. The game later passes those
 * same objects to ActivateInstruction, so the lookup relies on object identity, as SpinInstruction
 * keeps default equality.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.MiniGames
{
    public class CloseMeteoriteView : MonoBehaviour
    {
        [SerializeField] private MiniGamePopUp popUp;
        [SerializeField] private I2.Loc.LocalizedString complete;
        [SerializeField] private InstructionView[] instructionViews;
        
        private readonly Dictionary<SpinInstruction, InstructionView> currentInstructions = 
            new Dictionary<SpinInstruction, InstructionView>();

        public void ToDefault()
        {
            popUp.Hide();
            popUp.ClearProgress();
            currentInstructions.Clear();
        }

        public void SetInstructions(SpinInstruction[] instructions)
        {
            // On a count mismatch nothing is paired, and every instruction view keeps its previous
            // state.
            if (instructionViews.Length != instructions.Length)
            {
                Debug.LogError("Количество инструкций и количество представлений не совпадают");
                return;
            }
            
            for (int i = 0; i < instructionViews.Length; i++)
            {
                currentInstructions[instructions[i]] = instructionViews[i];
                instructionViews[i].Initialize(instructions[i].GetData());
            }
        }
        
        public void ActivateInstruction(SpinInstruction instruction)
        {
            currentInstructions.TryGetValue(instruction, out InstructionView instructionView);
            instructionView.SetActive(true);
        }
        
        public void DeactivateAll()
        {
            foreach (InstructionView instruction in currentInstructions.Values)
            {
                instruction.SetActive(false);
            }
        }

        /// <summary>
        /// The localized text is set first, so the popup fades in already showing it. The caller
        /// yields this coroutine to delay closing until the animation ends.
        /// </summary>
        public IEnumerator Complete()
        {
            popUp.SetLocalize(complete);
            
            yield return popUp.FadeIn();
            yield return popUp.StartCompleteAnimation(true);
        }
    }
}
