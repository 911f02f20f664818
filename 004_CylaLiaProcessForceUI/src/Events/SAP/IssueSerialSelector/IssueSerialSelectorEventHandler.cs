/*
 * Adds an "Auto Select All" button to forms of type "25", placed beside item "4", and moves item
 * "10" to its left. When the button is pressed, it walks every row of matrix "3". For each row
 * with a positive value in column "8", it either presses item "4" or sets combo "1470000062" from
 * the warehouse's OWHS AutoIssMtd value, then presses item "1" if the form is in update mode. The
 * form stays frozen and the FormDataHolder resource "goodsIssueAutoSelectAllGuard" stays set for
 * the whole loop; both are undone in a finally block.
 */
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Arguments;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.IssueSerialSelector
{
    [EnableEvent("25")]
    public class IssueSerialSelectorEventHandler : ApplicationItemEvent
    {
        [Log]
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            AddAutoSelectAllButton(itemEvent);
        }

        private static void AddAutoSelectAllButton(PItemEvent itemEvent)
        {
            itemEvent.CurrentForm.Items.Add("autoSelAll", BoFormItemTypes.it_BUTTON);
            var addAllButton = (Button)itemEvent.CurrentForm.Items.Item("autoSelAll").Specific;
            var selectAllButton = (Button)itemEvent.CurrentForm.Items.Item("4").Specific;
            addAllButton.Caption = "Auto Select All";
            // Width is 1.2 times that of item "4", truncated by the cast: a width of 80 gives 96.
            // Left is set so the new button ends 2 pixels before item "4": with item "4" at left
            // 300, Left is 300 - 96 - 2 = 202.
            addAllButton.Item.Width = (int)(selectAllButton.Item.Width * 1.2);
            addAllButton.Item.Height = selectAllButton.Item.Height;
            addAllButton.Item.Top = selectAllButton.Item.Top;
            addAllButton.Item.Left = selectAllButton.Item.Left - addAllButton.Item.Width - 2;

            // Must run after the new button is positioned, because the move reads the new button's
            // Left.
            MoveCreateButton(itemEvent);
        }

        private static void MoveCreateButton(PItemEvent itemEvent)
        {
            var addAllButton = (Button)itemEvent.CurrentForm.Items.Item("autoSelAll").Specific;
            var createButton = (Button)itemEvent.CurrentForm.Items.Item("10").Specific;
            // Uses the same 2-pixel gap: with autoSelAll at left 202 and item "10" 80 wide, item
            // "10" moves to left 120.
            createButton.Item.Left = addAllButton.Item.Left - createButton.Item.Width - 2;
        }

        [Log]
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Presses on any other item are ignored.
            if (itemEvent.ItemUID == "autoSelAll")
            {
                var selectAllButton = itemEvent.CurrentForm.Items.Item("4");
                var applyButton = itemEvent.CurrentForm.Items.Item("1");

                var selectionModeCombo = (ComboBox)itemEvent.CurrentForm.Items.Item("1470000062").Specific;
                var matrix = (Matrix)(itemEvent.CurrentForm.Items.Item("3")).Specific;

                try
                {
                    // Freeze and the guard flag are set before any row is touched, and the finally
                    // block undoes both even if a click or query throws.
                    itemEvent.CurrentForm.Freeze(true);
                    FormDataHolder.SetResource("goodsIssueAutoSelectAllGuard", "guard", true);
                    // Cache lives only for this one press, so warehouse data is read fresh each
                    // time the button is used.
                    var whsCodeAutoAllocValues = new Dictionary<string, int>();

                    // Matrix rows are 1-based, so the loop runs from 1 through RowCount inclusive.
                    for (var i = 1; i <= matrix.RowCount; i++)
                    {
                        // Clicking column "0" of row i makes it the current row before the
                        // selection buttons act on it.
                        matrix.Columns.Item("0").Cells.Item(i).Click();

                        // A failed parse leaves 0, so the row is skipped. With NumberStyles.Float,
                        // "2.5" gives 2.5, but "2,5" fails.
                        double.TryParse(((EditText)matrix.GetCellSpecific("8", i)).Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var orderedQty);
                        // Written as a negated comparison so that NaN, which TryParse accepts, is
                        // skipped as well as zero and negatives.
                        if (!(orderedQty > 0))
                        {
                            continue;
                        }
                        // Item "4" wins when visible, and the combo is used only otherwise. If
                        // neither is visible, nothing is selected, but the update-mode check still
                        // runs.
                        if (selectAllButton.Visible)
                        {
                            selectAllButton.Click(BoCellClickType.ct_Regular);
                        }
                        else if (selectionModeCombo.Item.Visible)
                        {
                            var whsCode = ((EditText)matrix.GetCellSpecific("3", i)).Value;
                            SelectCorrectlyWithOWHSValue(selectionModeCombo, whsCodeAutoAllocValues, whsCode);
                        }
                        if (itemEvent.CurrentForm.Mode == BoFormMode.fm_UPDATE_MODE)
                        {
                            applyButton.Click();
                        }
                    }
                }
                finally
                {
                    FormDataHolder.Clear("goodsIssueAutoSelectAllGuard");
                    itemEvent.CurrentForm.Freeze(false);
                }
            }
        }

        private void SelectCorrectlyWithOWHSValue(ComboBox selectionModeCombo, Dictionary<string, int> whsCodeAutoAllocValues, string whsCode)
        {
            // 99 matches no case, so a warehouse with no OWHS record ends up on combo value "1".
            var selectionMode = 99;
            // Only found warehouses are cached, so a code with no record is queried again on every
            // row that uses it.
            if (!whsCodeAutoAllocValues.ContainsKey(whsCode))
            {
                var queryManager = new QueryManager();
                queryManager.SimpleTableName = "OWHS";
                queryManager.SetSimpleResultFields("WhsCode", "AutoIssMtd");
                queryManager.SetSimpleWhereFields("WhsCode");
                using (var r = queryManager.ExecuteSimpleParameters("", whsCode))
                {
                    if (r.RecordCount > 0)
                    {
                        r.MoveFirst();
                        // Only the first returned record is stored, keyed by the WhsCode value the
                        // query returns.
                        whsCodeAutoAllocValues.Add(r.Fields.Item("WhsCode").Value, r.Fields.Item("AutoIssMtd").Value);
                    }
                }
            }
            if (whsCodeAutoAllocValues.ContainsKey(whsCode))
            {
                selectionMode = whsCodeAutoAllocValues[whsCode];
            }
            // AutoIssMtd 0 to 4 selects "2" to "6", 5 selects "8", 6 selects "9", 7 selects "7",
            // and any other value selects "1".
            switch (selectionMode)
            {
                default:
                    selectionModeCombo.Select("1", BoSearchKey.psk_ByValue);
                    break;
                case 0:
                    selectionModeCombo.Select("2", BoSearchKey.psk_ByValue);
                    break;
                case 1:
                    selectionModeCombo.Select("3", BoSearchKey.psk_ByValue);
                    break;
                case 2:
                    selectionModeCombo.Select("4", BoSearchKey.psk_ByValue);
                    break;
                case 3:
                    selectionModeCombo.Select("5", BoSearchKey.psk_ByValue);
                    break;
                case 4:
                    selectionModeCombo.Select("6", BoSearchKey.psk_ByValue);
                    break;
                case 5:
                    selectionModeCombo.Select("8", BoSearchKey.psk_ByValue);
                    break;
                case 6:
                    selectionModeCombo.Select("9", BoSearchKey.psk_ByValue);
                    break;
                case 7:
                    selectionModeCombo.Select("7", BoSearchKey.psk_ByValue);
                    break;
            }
        }

        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Accepts only forms whose FormTypeEx is "25", the same type named in the EnableEvent
            // attribute.
            return itemEvent.FormTypeEx == "25";
        }
    }
}
