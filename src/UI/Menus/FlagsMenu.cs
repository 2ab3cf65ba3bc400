/*
 * Lets the player pick a flag from the common flags plus the special flags they own, shown as
 * toggle cells laid out in pooled rows. On enable, under a loading indicator, InitRows fills the
 * cells, InitSelectedCell switches on the current flag without raising events, and only then are
 * change handlers attached. FreeRows resets the pool and the usedRowCount cursor, and GetFreeRow
 * reuses the next pooled row or creates one. Choosing a flag dispatches FlagSelected and routes
 * back. An optional "flag" argument, built with CreateArguments, overrides the stored flag as the
 * initial selection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.UI.Events;
using ElteVan.Mimicry.UI.Menus.Components;
using ElteVan.Mimicry.UI.Routing;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus
{
    public class FlagsMenu : BaseMenu, IArgumentsProvider
    {
        [SerializeField]
        private Button backButton;
        [SerializeField]
        private FlagRow flagRowPrefab;
        [SerializeField]
        private GameObject container;
        [SerializeField]
        private ToggleGroup toggleGroup;

        private readonly List<FlagRow> rows = new List<FlagRow>();
        private readonly List<FlagCell> cells = new List<FlagCell>();

        private int usedRowCount;

        private static FlagsManager FlagsManager => Singleton<GameManager>.Instance.FlagsManager;

        protected override void Awake()
        {
            base.Awake();
            // Clears whatever children the container holds in the scene so it holds only rows
            // tracked in the pool.
            container.DestroyChildren();
        }

        private void OnEnable()
        {
            UsingLoading(async () =>
            {
                await InitRows();
                await InitSelectedCell();

                // Attached after InitSelectedCell, which also uses SetIsOnWithoutNotify, so the
                // initial selection does not dispatch FlagSelected and close the menu.
                subscriptions.Add(cells.Select(cell =>
                    cell.flagToggle.onValueChanged.Subscribe(
                        (bool selected) =>
                        {
                            OnCellSelected(cell, selected);
                        }
                    )
                ));
            });

            subscriptions
                .Add(backButton.onClick.Subscribe(router.Back))
                .Add(SceneSingleton<EscHandler>.Instance.Subscribe(router.Back));
        }

        private async Task InitRows()
        {
            logger.Trace("InitRows");
            FreeRows();

            var playerSpecialFlags = await UserService.SpecialFlags.GetValue();
            // Common flags come first, then only those special flags whose sprite name is in the
            // player's owned list.
            var allFlags = FlagsManager.CommonFlags
                .Concat(FlagsManager.SpecialFlags
                    .Where(sprite => playerSpecialFlags.Contains(sprite.name)))
                .ToArray();

            // Taken before the loop, so one row is in use even when there are no flags.
            var row = GetFreeRow();
            foreach (var flag in allFlags)
            {
                // When the current row is full, the next row is taken and its first free cell
                // used; a fresh row is expected to have at least one.
                if (!row.TryGetFreeCell(out var cell))
                {
                    row = GetFreeRow();
                    row.TryGetFreeCell(out cell);
                }

                cell.flagImage.sprite = flag;
                cell.flagText.text = flag.name;
                cell.flagToggle.group = toggleGroup;
                cells.Add(cell);
            }
        }

        private void FreeRows()
        {
            foreach (var row in rows)
                row.FreeCells();
            usedRowCount = 0;
            cells.Clear();
        }

        private FlagRow GetFreeRow()
        {
            FlagRow newRow;
            if (usedRowCount < rows.Count)
                newRow = rows[usedRowCount];
            else
            {
                newRow = Instantiate(flagRowPrefab, container.transform);
                rows.Add(newRow);
            }
            newRow.FreeCells();
            // With two pooled rows and usedRowCount at 2, the next call instantiates a third row
            // and leaves the count at 3.
            ++usedRowCount;
            return newRow;
        }

        private async Task InitSelectedCell()
        {
            logger.Trace(nameof(InitSelectedCell));
            // A flag passed as an argument takes priority; otherwise the player's stored flag is
            // used.
            var flag = InitialFlag ?? await UserService.Flag.GetValue();
            var selectedFlag = FlagsManager.GetOrDefault(flag);
            // Cells are matched by sprite; if none shows the resolved flag the first cell is
            // selected, and First throws when there are no cells.
            var cell = cells.TryGetFirst(flagCell => flagCell.flagImage.sprite == selectedFlag, out var foundCell)
                ? foundCell
                : cells.First();
            cell.flagToggle.SetIsOnWithoutNotify(true);
        }

        private void OnCellSelected(FlagCell cell, bool selected)
        {
            var flag = cell.flagImage.sprite.name;
            logger.Trace(nameof(OnCellSelected), flag, selected);
            // Deselection events, such as the previous toggle switching off inside the group, are
            // ignored.
            if (selected)
            {
                EventBus.Dispatch(new FlagSelected(flag));
                router.Back();
            }
        }

        public Dictionary<string, object> Arguments { get; set; }

        /// <summary>
        /// Null when the arguments carry no "flag" string, which sends InitSelectedCell to the
        /// stored user flag.
        /// </summary>
        private string InitialFlag => Arguments.TryCastValue("flag", out string value)
            ? value
            : null;

        public static Dictionary<string, object> CreateArguments(string flag) =>
            new Dictionary<string, object>
            {
                { "flag", flag }
            };
    }
}
