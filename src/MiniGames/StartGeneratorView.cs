/*
 * Shows the generator puzzle's popup: ToDefault hides it, and CompleteAnimation sets the localized
 * completion text and then waits for the fade-in and the completion animation in turn, so the
 * caller resumes after both.
 */
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class StartGeneratorView : MonoBehaviour
    {
        [SerializeField] private MiniGamePopUp popUp;
        [SerializeField] private LocalizedString complete;

        public void ToDefault()
        {
            popUp.Hide();
        }

        public IEnumerator CompleteAnimation()
        {
            popUp.SetLocalize(complete);
            yield return popUp.FadeIn();
            yield return popUp.StartCompleteAnimation(true);
        }
    }
}
