/*
 * Loading screen that shows the current game mode and replaces the hint text with a random hint
 * every half second while active. Show activates it and can hide the cursor. Hide deactivates it
 * after a short delay.
 */
using System.Collections;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.UI.Input;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using I2.Loc;
using TMPro;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Menus 
{
    public class Loading : MonoBehaviour
    {
        [SerializeField] private TMP_Text hint;
        [SerializeField] private TMP_Text mode;
        [SerializeField] private LocalizedString classicTerm;
        [SerializeField] private LocalizedString deathmatchTerm;
        /// <summary>
        /// When false, Show also disables the cursor.
        /// </summary>
        [SerializeField] private bool enableCursor;

        private LoadingHintManager LoadingHintManager => GameManager.Instance.LoadingHintManager;
        
        private void OnEnable()
        {
            // Every mode other than Deathmatch is labelled with the classic term.
            mode.text = LoadingHintManager.GameMode == ElteVan.Mimicry.Game.Modes.GameMode.Deathmatch
                ? deathmatchTerm
                : classicTerm;
            
            // Unity stops a GameObject's coroutines when it is deactivated, so the hint loop ends
            // when Hide completes.
            StartCoroutine(ShowHintRoutine());
        }

        private IEnumerator ShowHintRoutine()
        {
            while (true)
            {
                hint.text = LoadingHintManager.GetRandomHint();
                yield return new WaitForSeconds(.5f);
            }
        }

        public void Show()
        {
            gameObject.SetActive(true);
			
            if (!enableCursor)
                CursorController.DisableCursor();
        }

        public void Hide()
        {
            // Unity refuses to start a coroutine on an inactive object, so an already hidden
            // screen is left as it is.
            if (gameObject.activeSelf)
            {
                StartCoroutine(HideDelayed());
            }
        }
        
        private IEnumerator HideDelayed()
        {
            // The screen stays visible for 0.2 seconds before it is deactivated.
            yield return new WaitForSeconds(.2f);
            gameObject.SetActive(false);
        }
    }
}
