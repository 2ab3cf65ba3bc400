/*
 * Survey popup that shuffles its option toggles into a new order each time it is enabled and
 * clears any selection at the end of that frame. Submit becomes active only after an option is
 * picked. Submitting dispatches an event with the option's name minus its "Toggle " prefix.
 * Closing or pressing Escape dispatches a cancel event. Both paths hide the popup.
 */
using ElteVan.Mimicry.Analytics.Events;
using ElteVan.Mimicry.UI.Routing;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Extensions;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus.Popups
{
  public class SurveyAlert : BaseMenu
  {
    [SerializeField] private Button closeButton;
    [SerializeField] private Toggle[] optionToggles;
    [SerializeField] private Button submitButton;

    private string selectedOption;

    private void OnEnable()
    {
      var optionTransforms = optionToggles.Shuffle().ToArray();
      for (int index = 0; index < optionTransforms.Length; ++index)
      {
        // Setting sibling indices in the shuffled order changes the toggles' order on screen under
        // their shared parent.
        optionTransforms[index].transform.SetSiblingIndex(index);
      }

      StartCoroutine(SetAllOptionsOffRoutine());

      subscriptions.Add(closeButton.onClick.Subscribe(Cancel))
                   .Add(EscHandler.Instance.Subscribe(Cancel))
                   .Add(optionToggles.Select(toggle => toggle.onValueChanged.Subscribe(selected => OnOptionToggleSelected(toggle, selected))))
                   .Add(submitButton.onClick.Subscribe(OnSubmitButtonClicked));
    }

    private IEnumerator<WaitForEndOfFrame> SetAllOptionsOffRoutine()
    {
      // Clearing waits until the end of the frame. Only the first toggle's group is cleared, and
      // First throws if the array is empty.
      yield return new WaitForEndOfFrame();

      optionToggles.First().group.SetAllTogglesOff(false);
      selectedOption = null;
      submitButton.interactable = false;
    }

    private void OnOptionToggleSelected(Toggle optionToggle, bool selected)
    {
      if (selected)
      {
        // For example, a toggle named "Toggle Price" gives the option "Price".
        selectedOption = optionToggle.name.Replace("Toggle ", string.Empty); 
        submitButton.interactable = true;

        logger.Trace("OnOptionToggleSelected", selectedOption);
      }
    }

    private void OnSubmitButtonClicked()
    {
      if (!string.IsNullOrEmpty(selectedOption))
      {
        Submit();
      }
    }

    private void Submit()
    {
      EventBus.Dispatch(new UserEvent("survey_submit", selectedOption));

      Hide();
    }

    private void Cancel()
    {
      EventBus.Dispatch(new UserEvent("survey_cancel"));

      Hide();
    }

    public void Show()
    {
      gameObject.SetActive(true);
    }

    private void Hide()
    {
      gameObject.SetActive(false);
    }
  }
}
