/*
 * Adds an "Auto Select All" button to form type "25" and, when it is pressed, walks every matrix
 * row and chooses a selection for each row with a positive quantity. OnFormLoadAfter places the
 * new button beside item "4" and shifts item "10" further left to make room. On a press, each row
 * is clicked first. Then either item "4" is pressed, or the mode combo is set from the warehouse's
 * AutoIssMtd value, which is read from OWHS and cached per warehouse for that press.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using SAPbouiCOM;
using System.Collections.Generic;
using System.Globalization;

namespace CylaLia.ProcessForce.UI.Events.SAP.IssueSerialSelector
{
    [EnableEvent("25")]
    public class IssueSerialSelectorEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            AddAutoSelectAllButton(itemEvent);
        }

        /// <summary>
        /// The button is sized and placed from item "4". For example, if item "4" is 80 wide at
        /// left 300, the new button is 96 wide at left 202, with a 2-pixel gap.
        /// </summary>
        private static void AddAutoSelectAllButton(PItemEvent itemEvent)
        {
            itemEvent.CurrentForm.Items.Add("autoSelAll", SAPbouiCOM.BoFormItemTypes.it_BUTTON);
            SAPbouiCOM.Button autoSelAllBtn = itemEvent.CurrentForm.Items.Item("autoSelAll").Specific;
            SAPbouiCOM.Button selectBtn = itemEvent.CurrentForm.Items.Item("4").Specific;
            autoSelAllBtn.Caption = "Auto Select All";
            autoSelAllBtn.Item.Width = (int)(selectBtn.Item.Width * 1.2);
            autoSelAllBtn.Item.Height = selectBtn.Item.Height;
            autoSelAllBtn.Item.Top = selectBtn.Item.Top;
            autoSelAllBtn.Item.Left = selectBtn.Item.Left - autoSelAllBtn.Item.Width - 2;

            // This has to run after the new button is placed, because it reads the button's final
            // Left.
            MoveCreateButton(itemEvent);
        }

        /// <summary>
        /// Wystaje poza formę
        /// </summary>
        private static void MoveCreateButton(PItemEvent itemEvent)
        {
            SAPbouiCOM.Button autoSelAllBtn = itemEvent.CurrentForm.Items.Item("autoSelAll").Specific;
            SAPbouiCOM.Button createBtn = itemEvent.CurrentForm.Items.Item("10").Specific;
            // Item "10" is placed 2 pixels to the left of the new button, so the three items sit
            // side by side.
            createBtn.Item.Left = autoSelAllBtn.Item.Left - createBtn.Item.Width - 2;
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Presses on any other item pass through without action.
            if (itemEvent.ItemUID == "autoSelAll")
            {
                SAPbouiCOM.Item selectMatBtn = itemEvent.CurrentForm.Items.Item("4");
                SAPbouiCOM.Item createBtn = itemEvent.CurrentForm.Items.Item("1");

                SAPbouiCOM.ComboBox selectionModeCombo = itemEvent.CurrentForm.Items.Item("1470000062").Specific;

                SAPbouiCOM.Matrix RowMatrix = itemEvent.CurrentForm.Items.Item("3").Specific;

                try
                {
                    // The form is frozen so the row-by-row clicks don't redraw it each time. The
                    // finally block always unfreezes it, even if a click throws.
                    itemEvent.CurrentForm.Freeze(true);

                    // The guard resource exists only while the loop runs and is cleared in
                    // finally.
                    FormDataHolder.SetResource("goodsIssueAutoSelectAllGuard", "guard", true);
                    // The cache lives for one press, so warehouse settings are read again on the
                    // next press.
                    Dictionary<string, int> whsCodeAutoAllocValues = new Dictionary<string, int>();
                    // Matrix rows are 1-based, so the loop runs from 1 to RowCount inclusive.
                    for (int row = 1; row <= RowMatrix.RowCount; row++)
                    {
                        // Clicking the row cell first makes it the current row before the buttons
                        // or combo act on it.
                        RowMatrix.Columns.Item("0").Cells.Item(row).Click();

                        double QtityRelation;
                        // On a parse failure the value stays 0, so the row is skipped. With the
                        // invariant culture, "1.5" parses but "1,5" does not.
                        double.TryParse((RowMatrix.GetCellSpecific("8", row) as EditText).Value, NumberStyles.Float, CultureInfo.InvariantCulture, out QtityRelation);
                        if (QtityRelation > 0)
                        {
                            // Item "4" is used when it is visible. The combo is used only when it
                            // is not.
                            if (selectMatBtn.Visible)
                                selectMatBtn.Click(BoCellClickType.ct_Regular);
                            else if (selectionModeCombo.Item.Visible)
                            {
                                string whsCode = (RowMatrix.GetCellSpecific("3", row) as EditText).Value;
                                SelectCorrectlyWithOWHSValue(selectionModeCombo, whsCodeAutoAllocValues, whsCode);
                            }

                            // The form only reaches update mode after a change, so item "1" is
                            // pressed after each row that changed it.
                            if (itemEvent.CurrentForm.Mode == BoFormMode.fm_UPDATE_MODE)
                            {
                                createBtn.Click(BoCellClickType.ct_Regular);
                            }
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
            // 99 matches no case, so a warehouse with no OWHS record falls to the default and
            // selects "1", the same as -1.
            int AutoIssMtd = 99;
            // Only found warehouses are cached. A missing code is queried again on every row that
            // uses it.
            if (!whsCodeAutoAllocValues.ContainsKey(whsCode))
            {
                QueryManager qman = new QueryManager();
                qman.SimpleTableName = "OWHS";
                qman.SetSimpleResultFields(new string[] { "WhsCode", "AutoIssMtd" });
                qman.SetSimpleWhereFields(new string[] { "WhsCode" });
                using (var rc = qman.ExecuteSimpleParameters("", new object[] { whsCode }))
                {
                    if (rc.RecordCount > 0)
                    {
                        rc.MoveFirst();
                        // The key is the warehouse code as read from the cell, so later rows with
                        // the same cell text reuse the cached value.
                        whsCodeAutoAllocValues.Add(whsCode, rc.Fields.Item("AutoIssMtd").Value);
                    }
                }
            }

            if (whsCodeAutoAllocValues.ContainsKey(whsCode))
            {
                AutoIssMtd = whsCodeAutoAllocValues[whsCode];
            }

            // Values -1 to 7 map to fixed combo values. 5 and 6 map to "8" and "9", and 7 maps to
            // "7", so the mapping is not a simple offset.
            switch (AutoIssMtd)
            {
                case -1:
                    selectionModeCombo.Select("1", SAPbouiCOM.BoSearchKey.psk_ByValue);
                    break;

                case 0:
                    selectionModeCombo.Select("2", SAPbouiCOM.BoSearchKey.psk_ByValue);
                    break;

                case 1:
                    selectionModeCombo.Select("3", SAPbouiCOM.BoSearchKey.psk_ByValue);
                    break;

                case 2:
                    selectionModeCombo.Select("4", SAPbouiCOM.BoSearchKey.psk_ByValue);
                    break;

                case 3:
                    selectionModeCombo.Select("5", SAPbouiCOM.BoSearchKey.psk_ByValue);
                    break;

                case 4:
                    selectionModeCombo.Select("6", SAPbouiCOM.BoSearchKey.psk_ByValue);
                    break;

                case 5:
                    selectionModeCombo.Select("8", SAPbouiCOM.BoSearchKey.psk_ByValue);
                    break;

                case 6:
                    selectionModeCombo.Select("9", SAPbouiCOM.BoSearchKey.psk_ByValue);
                    break;

                case 7:
                    selectionModeCombo.Select("7", SAPbouiCOM.BoSearchKey.psk_ByValue);
                    break;

                default:
                    selectionModeCombo.Select("1", SAPbouiCOM.BoSearchKey.psk_ByValue);
                    break;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // This limits handling to form type "25", the same one named in the EnableEvent
            // attribute.
            return itemEvent.FormTypeEx == "25";
        }
    }
}
