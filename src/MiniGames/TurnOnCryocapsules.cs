/*
 * Cryocapsule variant of the selection game, where the player must click the capsules whose
 * sprites match the shown views in order. successSegments indexes the next expected entry of
 * CurrentCombination. isShowingResult blocks clicks while a result sequence runs.
 */
using System.Collections;

namespace ElteVan.Mimicry.MiniGames
{
    public class TurnOnCryocapsules : SelectionGame<UnityEngine.Sprite, UnityEngine.UI.Image, CryocapsuleSelectable>
    {
        private int successSegments;
        private bool isShowingResult;
        
        protected override void RandomSegment(CryocapsuleSelectable segment, UnityEngine.Sprite data)
        {
            segment.SetButtonImage(data);
        }

        protected override void ResetSegment(CryocapsuleSelectable segment)
        {
            segment.SetSelected(false);
            segment.SwitchInput(true);
        }

        /// <summary>
        /// For example, with combination A, B, C: clicking A then B advances to 2, and clicking C
        /// completes the game. Clicking C after A resets progress and shows the failure.
        /// </summary>
        protected override void OnSegmentSelected(CryocapsuleSelectable segment)
        {
            if (isShowingResult)
                return;
            
            if(segment.CurrentButtonSprite == CurrentCombination[successSegments])
            {
                successSegments++;
                Sound.PlaySuccessSegment();
                segment.SetSelected(true);
                
                // The flag stays set after success until OnClear runs, so no further clicks are
                // judged.
                if (successSegments >= SegmentsViews.Length)
                {
                    isShowingResult = true;
                    SwitchSegmentsInput(false);
                    StartCoroutine(ShowSuccess());
                }

                return;
            }
            
            // Progress restarts from the first entry because ShowFail reshuffles the segments.
            successSegments = 0;
            isShowingResult = true;
            
            segment.SetWrong();
            StartCoroutine(Fail());
        }

        protected override void OnViewInitialize(UnityEngine.UI.Image view, UnityEngine.Sprite data)
        {
            view.sprite = data;
        }
        
        protected override void OnClear()
        {
            successSegments = 0;
            isShowingResult = false;
        }

        private void SwitchSegmentsInput(bool value)
        {
            foreach (var selectable in SelectableSegments)
            {
                selectable.SwitchInput(value);
            }
        }

        /// <summary>
        /// Clears the flag only after the whole failure sequence has finished, so clicks made
        /// during the popup are ignored.
        /// </summary>
        private IEnumerator Fail()
        {
            yield return ShowFail();
            isShowingResult = false;
        }
    }
}
