/*
 * Wraps a whole-number Slider with a value label and decrement/increment buttons that repeat while
 * held. Awake reads each button's EventTrigger entries into dictionaries and builds throttled step
 * actions. OnEnable subscribes to slider changes and to pointer down/up on both buttons, which set
 * the held flags. Update calls a throttled step on every frame its flag is set, so holding a
 * button keeps stepping at the throttle's pace. Each value change refreshes the label and disables
 * a button once the value reaches that button's limit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Logger = ElteVan.Mimicry.Utility.Logger;

namespace ElteVan.Mimicry.UI.Menus.Components {
  public class ExtendedSlider : MonoBehaviour {
    /// <summary>
    /// Seconds passed to ActionHelper.Throttle as the period between repeated steps while a button
    /// is held.
    /// </summary>
    private const float ValueChangePeriod = 0.2f;

    private readonly Subscriptions subscriptions = new Subscriptions();
    private readonly Logger logger = Logger.Create<ExtendedSlider>(LogLevel.Trace);

    [SerializeField]
    private Slider slider;

    [SerializeField]
    private TMP_Text label;

    [SerializeField]
    private Button decButton;

    [SerializeField]
    private Button incButton;

    /// <summary>
    /// Maps each trigger type to the callback configured on the button's EventTrigger. OnEnable
    /// indexes PointerDown and PointerUp, so both entries must exist or a KeyNotFoundException is
    /// thrown; ToDictionary also throws on a duplicate event type.
    /// </summary>
    private Dictionary<EventTriggerType, EventTrigger.TriggerEvent> decButtonEvents;
    private Dictionary<EventTriggerType, EventTrigger.TriggerEvent> incButtonEvents;

    private Action decValueThrottled;
    private Action incValueThrottled;

    private bool isDecButtonDown;
    private bool isIncButtonDown;

    public float value {
      get => slider.value;
      set => slider.value = value;
    }

    public float minValue {
      get => slider.minValue;
      set => slider.minValue = value;
    }

    public float maxValue {
      get => slider.maxValue;
      set => slider.maxValue = value;
    }

    private void Awake() {
      // Forces integer values so the ±1 steps below move exactly one notch and the rounded label
      // matches the stored value.
      slider.wholeNumbers = true;

      decButtonEvents = decButton
        .GetComponent<EventTrigger>()
        .triggers
        .ToDictionary(entry => entry.eventID, entry => entry.callback);

      incButtonEvents = incButton
        .GetComponent<EventTrigger>()
        .triggers
        .ToDictionary(entry => entry.eventID, entry => entry.callback);

      decValueThrottled = ActionHelper.Throttle(() => { slider.value--; }, ValueChangePeriod, true);
      incValueThrottled = ActionHelper.Throttle(() => { slider.value++; }, ValueChangePeriod, true);
    }

    private void OnEnable() {
      subscriptions.Add(slider.onValueChanged.Subscribe(OnValueChanged))
        .Add(decButtonEvents[EventTriggerType.PointerDown].Subscribe(e => isDecButtonDown = true))
        .Add(decButtonEvents[EventTriggerType.PointerUp].Subscribe(e => isDecButtonDown = false))
        .Add(incButtonEvents[EventTriggerType.PointerDown].Subscribe(e => isIncButtonDown = true))
        .Add(incButtonEvents[EventTriggerType.PointerUp].Subscribe(e => isIncButtonDown = false));

      // Refreshes the label and button states once for the value already set when the object is
      // enabled.
      OnValueChanged(slider.value);
    }

    private void OnValueChanged(float nextValue) {
      logger.Trace("OnValueChanged", nextValue);
      label.text = nextValue.Round().ToString();

      // Strict comparisons disable a button exactly at its limit. For example, with min 0 and max
      // 10, a value of 0 disables dec and a value of 10 disables inc.
      decButton.interactable = nextValue > slider.minValue;
      incButton.interactable = nextValue < slider.maxValue;
    }

    private void Update() {
      // Runs every frame while the button is held, and the throttle limits the actual steps.
      // Slider clamps its value to its range, so holding past a limit leaves the value unchanged.
      if (isDecButtonDown) {
        decValueThrottled();
      }

      if (isIncButtonDown) {
        incValueThrottled();
      }
    }

    private void OnDisable() {
      // Removes every listener added in OnEnable, so enabling again does not register duplicates.
      subscriptions.UnsubscribeAll();
    }
  }
}
