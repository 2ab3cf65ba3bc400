/*
 * A clickable word cell used by ActivateComputer. Clicking it raises OnChecked once, and later
 * clicks are ignored until Reset. SetText also sets the cell's width to the text's preferred
 * width, which GetSize then reports for layout. SetCheckResult shows the valid or invalid marker
 * and switches the text to the checked color.
 */
using System;
using ElteVan.Mimicry.Utility.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.MiniGames
{
    public class TextCell : MonoBehaviour
    {
        public event Action<TextCell> OnChecked;
        
        public string CurrentText => currentText;
        
        [SerializeField]
        private TextMeshProUGUI text;
        [SerializeField]
        private Image validImage;
        [SerializeField]
        private Image invalidImage;
        [SerializeField]
        private Button button;

        [SerializeField]
        private Color defaultColor;
        [SerializeField]
        private Color checkedColor;
        
        [SerializeField]
        private float characterSizeX = 0.1f;
        
        private string currentText;
        
        private bool isChecked;

        private void OnEnable()
        {
            button.onClick.AddListener(Check);
        }

        private void OnDisable()
        {
            // Removes every listener added from code, so the next OnEnable leaves the button with
            // a single Check listener.
            button.onClick.RemoveAllListeners();
        }

        public void Reset()
        {
            text.color = defaultColor;
            isChecked = false;
            
            validImage.gameObject.SetActive(false);
            invalidImage.gameObject.SetActive(false);
        }
        
        public void SetText(string value)
        { 
            var rTransfrom = transform as RectTransform;
            
            text.SetText(value);
            currentText = value;
            
            // The width follows the rendered text, and the height is kept as it was.
            rTransfrom.sizeDelta = new Vector2(text.preferredWidth, rTransfrom.sizeDelta.y);
        }
        
        public void SetPosition(Vector2 value)
        {
            var rTransfrom = transform as RectTransform;
            
            rTransfrom.anchoredPosition = value;
        }

        public Vector2 GetSize()
        {
            var rTransfrom = transform as RectTransform;
            
            return rTransfrom.sizeDelta;
        }
        
        public void SetCheckResult(bool value)
        {
            validImage.gameObject.SetActive(value);
            invalidImage.gameObject.SetActive(!value);
            text.color = checkedColor;
        }

        private void Check()
        {
            // Stops a second report of the same cell, such as from a double click, until Reset
            // clears the flag.
            if (isChecked)
            {
                return;
            }

            isChecked = true;
            OnChecked?.Invoke(this);
        }
    }
}
