/*
 * Plays a sequence mini-game built on SelectionGame, where segment buttons carry text values that
 * must be pressed in the order of CurrentCombination. successSegments counts correct presses and
 * is also the index of the next expected value. A wrong press resets it, tints that button with
 * the wrong color and runs the fail sequence, and isShowingResult blocks presses until that
 * sequence ends. Pressing every segment correctly turns input off and plays the success sequence.
 */
using System.Collections;
using TMPro;

namespace ElteVan.Mimicry.MiniGames
{
    public class ActivateDefence : SelectionGame<string, TextMeshProUGUI, ActivateDefenceSelectable>
    {
        private int successSegments;

        private bool isShowingResult;
        
        protected override void OnSegmentSelected(ActivateDefenceSelectable segment)
        {
            if (isShowingResult)
            {
                return;
            }

            // The comparison uses the text currently on the button, so any button showing the
            // expected value counts as correct.
            if (segment.CurrentButtonText == CurrentCombination[successSegments])
            {
                successSegments++;
                Sound.PlaySuccessSegment();
                
                segment.SetSelected(true);
                
                // The game is won when the number of correct presses equals the number of segment
                // views. With 4 views, the fourth correct press ends it.
                if (successSegments >= SegmentsViews.Length)
                {
                    isShowingResult = true;
                    
                    SwitchSegmentsInput(false);
                    
                    StartCoroutine(ShowSuccess());
                    return;
                }
            }
            else
            {
                // After a miss, the next press is compared with the first value of the combination
                // again.
                successSegments = 0;
                isShowingResult = true;
                
                segment.SetWrongColor();
                
                StartCoroutine(Fail());
            }
        }

        protected override void RandomSegment(ActivateDefenceSelectable segment, string data)
        {
            segment.SetButtonText(data);
        }

        protected override void ResetSegment(ActivateDefenceSelectable segment)
        {
            segment.SetSelected(false);
            segment.SwitchInput(true);
            segment.SetDefaultColor();
        }

        protected override void OnViewInitialize(TextMeshProUGUI view, string data)
        {
            view.text = data;
        }

        /// <summary>
        /// Returns the progress count and the input block to their starting values.
        /// </summary>
        protected override void OnClear()
        {
            successSegments = 0;
            isShowingResult = false;
        }
        
        private void SwitchSegmentsInput(bool value)
        {
            foreach (var segment in SelectableSegments)
            {
                segment.SwitchInput(value);
            }
        }
        
        /// <summary>
        /// Input is unblocked only after ShowFail has finished.
        /// </summary>
        private IEnumerator Fail()
        {
            yield return ShowFail();
            isShowingResult = false;
        }
    }
}
