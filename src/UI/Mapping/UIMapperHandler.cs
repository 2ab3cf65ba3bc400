/*
 * Drives the layout editor screen: it wires the panel buttons to the mapper, tracks which of the
 * two editable layouts is selected and asks for confirmation before unsaved edits are lost.
 * Initialize and StartEdit run from Awake when initializeAwake is set; otherwise the caller runs
 * them. StartEdit opens the panel at once and, at the end of that frame, selects OptionA and has
 * the mapper compute borders. Button handlers are subscribed in OnEnable and released together in
 * OnDisable, so they follow the component's enabled state. A switch to OptionA or OptionB recolors
 * the two option buttons, tells the mapper and stores the choice in settings.
 */
using ElteVan.Mimicry.UI.Menus.Popups;
using ElteVan.Mimicry.User.Settings;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using System;
using System.Collections;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.UI.Menus;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Localization;
using Subscriptions = ElteVan.Mimicry.Utility.Events.Subscriptions.Subscriptions;

namespace ElteVan.Mimicry.UI.Mapping
{
    public class UIMapperHandler : MonoBehaviour
    {
        [SerializeField] private UIMapper mapper;
        [SerializeField] private Animator panelAnimator;
        [SerializeField] private Button closePanel;
        [SerializeField] private Button save;
        [SerializeField] private Button reset;
        [SerializeField] private Button buttonA;
        [SerializeField] private Button buttonB;
        [SerializeField] private Colorizer colorA;
        [SerializeField] private Colorizer colorB;
        [SerializeField] private Confirmation confirmation;
        [SerializeField] private bool initializeAwake;

        private SettingsManager SettingsManager => SettingsManager.Instance;
        private LocalizedStrings Strings => GameManager.Instance.LocalizedStrings;

        private Subscriptions subscriptions = new Subscriptions();
        public bool Initialized { get; private set; }

        private void Awake()
        {
            if (!initializeAwake)
                return;

            SettingsManager.Load();
            Initialize();
            StartEdit();
        }

        private void OnEnable()
        {
            subscriptions
                .Add(closePanel.onClick.Subscribe(TogglePanel))
                .Add(save.onClick.Subscribe(Save))
                .Add(reset.onClick.Subscribe(ResetCurrentMap))
                .Add(buttonA.onClick.Subscribe(() => ConfirmChangeMap(MapId.OptionA)))
                .Add(buttonB.onClick.Subscribe(() => ConfirmChangeMap(MapId.OptionB)));
        }

        private void OnDisable()
        {
            subscriptions.UnsubscribeAll();
        }

        public void Initialize()
        {
            mapper.Initialize();
        }

        public void StartEdit()
        {
            StartCoroutine(WaitForEdit());
            panelAnimator.SetBool("Open", true);
            // Playing the Open state at normalized time 1 jumps to its last frame, so the panel
            // shows fully open without playing the opening animation.
            panelAnimator.Play("Open", 0, 1);
        }

        public void StopEdit()
        {
            mapper.StopEdit();
        }

        private void TogglePanel()
        {
            // Flips the animator's Open flag, so each press of closePanel alternates between
            // closing and reopening the panel.
            panelAnimator.SetBool("Open", !panelAnimator.GetBool("Open"));
        }

        private async void Save()
        {
            mapper.Save();
            await Notification.Instance.Show(Strings.savesChanged, 2f);
        }

        private void SelectMap(MapId id)
        {
            switch (id)
            {
                // Only OptionA and OptionB change the button colors; any other id still reaches
                // the mapper and settings, with the colors left as they were.
                case MapId.OptionA:
                    colorA.SetTargetColor();
                    colorB.SetDefaultColor();
                    break;
                case MapId.OptionB:
                    colorA.SetDefaultColor();
                    colorB.SetTargetColor();
                    break;
            }

            mapper.SelectMap(id);
            SettingsManager.MapId = id;
        }

        public Task<bool> ExitConfirm()
        {
            // With unsaved edits the result is the user's answer; with none, a task already
            // completed with true is returned, so callers can await both cases the same way.
            if (mapper.IsDirty)
                return ResetChangesConfirm();

            var tcs = new TaskCompletionSource<bool>();
            tcs.SetResult(true);
            return tcs.Task;
        }

        public Task<bool> ResetChangesConfirm()
        {
            return confirmation.Confirm();
        }

        private async void ConfirmChangeMap(MapId id)
        {
            // With unsaved edits the confirmation is asked even for the current map, and a
            // confirmed answer reselects it; with no edits, picking the already selected map does
            // nothing.
            if (mapper.IsDirty)
            {
                if (await ResetChangesConfirm())
                {
                    SelectMap(id);
                }
            }
            else 
            {
                if (mapper.CurrentMap != id)
                {
                    SelectMap(id);   
                }
            }
        }

        private async void ResetCurrentMap()
        {
            // The && short-circuits, so nothing happens while the default layout is current and
            // the confirmation is shown only for the editable layouts.
            var result = mapper.CurrentMap != MapId.Default && await ResetChangesConfirm();

            if (result)
            {
                mapper.ResetCurrentMap();
            }
        }

        private IEnumerator WaitForEdit()
        {
            // Selection and border calculation wait until the end of the frame in which StartEdit
            // was called.
            yield return new WaitForEndOfFrame();
            SelectMap(MapId.OptionA);
            mapper.CalulateBorders();
        }
    }
}
