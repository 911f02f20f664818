/*
 * Extends the form of type "42" with batch row colouring and an "Auto Select All" button. On form
 * load it maps data-bind aliases to column indexes for matrices "4" and "5". It then reads issue
 * settings from "@DORBEFEN_CONFIG", colours the rows of matrix "4" by batch status and dates, and
 * places the new button beside items "16" and "11". Pressing an in-range row of matrix "3"
 * recolours matrix "4"; the before-press handler may freeze the form and the after-press handler
 * unfreezes it. Pressing the new button walks every row of matrix "3" and makes a batch selection
 * for each row with a non-zero value, taking the selection mode from the warehouse's OWHS setting
 * when the mode combo is shown.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using CylaLia.Core.DI.Tools;
using System.Xml.Linq;
namespace CylaLia.ProcessForce.UI.Events.SAP.IssueBatchSelector
{
    /// <summary>
    /// The attribute and HandleEvent both tie the handler to form type "42".
    /// </summary>
    [EnableEvent("42")]
    public class IssueBatchSelectorEventHanlder : ApplicationItemEvent
    {
        /// <summary>
        /// Maps each non-empty data-bind alias of matrix "4" to its zero-based column index, so
        /// cells can be read by alias such as "Status" or "ExpDate" whatever the column order;
        /// ObtainColumnsPositions fills it.
        /// </summary>
        private Dictionary<string, int> AvailbeColumnsOrder;
        /// <summary>
        /// The same alias-to-index map for matrix "5", read by ColourSelectedBatches.
        /// </summary>
        private Dictionary<string, int> SelectedColumnsOrder;

        /// <summary>
        /// Both maps start empty; a colouring lookup made before ObtainColumnsPositions runs throws
        /// KeyNotFoundException for the alias keys.
        /// </summary>
        public IssueBatchSelectorEventHanlder()
        {
            AvailbeColumnsOrder = new Dictionary<string, int>();
            SelectedColumnsOrder = new Dictionary<string, int>();
        }

        /// <summary>
        /// Column positions are read first because the colouring in DocumentMatrixRowChanged reads
        /// cells through AvailbeColumnsOrder. The form stays frozen across all three steps, and the
        /// finally block unfreezes it even if a query or cell read throws.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                itemEvent.CurrentForm.Freeze(true);
                ObtainColumnsPositions(itemEvent);
                DocumentMatrixRowChanged(itemEvent);
                AddAutoSelectAllButton(itemEvent);
            }
            finally
            {
                itemEvent.CurrentForm.Freeze(false);
            }
        }

        /// <summary>
        /// Sizes the new button from item "16". A width of 80 gives 96, because the product is
        /// truncated to int. Height and top are copied unchanged.
        /// </summary>
        private static void AddAutoSelectAllButton(PItemEvent itemEvent)
        {
            itemEvent.CurrentForm.Items.Add("autoSelAll", BoFormItemTypes.it_BUTTON);
            var item = (Button)itemEvent.CurrentForm.Items.Item("autoSelAll").Specific;
            var selectAll = (Button)itemEvent.CurrentForm.Items.Item("16").Specific;
            item.Caption = "Auto Select All";
            item.Item.Width = (int)(selectAll.Item.Width * 1.2);
            item.Item.Height = selectAll.Item.Height;
            item.Item.Top = selectAll.Item.Top;
            // The left edge is item "16"'s left minus the new width minus 2, which leaves a
            // 2-pixel gap between the two buttons.
            item.Item.Left = selectAll.Item.Left - item.Item.Width - 2;
            MoveCreateButton(itemEvent);
        }

        /// <summary>
        /// Must run after the new button is positioned, since item "11" is placed 2 pixels left of
        /// it; right to left the row reads "16", the new button, then "11".
        /// </summary>
        private static void MoveCreateButton(PItemEvent itemEvent)
        {
            var newBtn = (Button)itemEvent.CurrentForm.Items.Item("autoSelAll").Specific;
            var createBtnLeft = (Button)itemEvent.CurrentForm.Items.Item("11").Specific;
            createBtnLeft.Item.Left = newBtn.Item.Left - createBtnLeft.Item.Width - 2;
        }

        /// <summary>
        /// The matrix "3" branch acts only for rows 1 to RowCount, so presses reporting row 0 or
        /// less are ignored.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "3")
            {
                var matrix = (Matrix)itemEvent.CurrentForm.Items.Item("3").Specific;
                if (itemEvent.Row > 0 && itemEvent.Row <= matrix.RowCount)
                {
                    try
                    {
                        DocumentMatrixRowChanged(itemEvent);
                    }
                    finally
                    {
                        // Releases the freeze set in OnItemPressedBefore, and does so even if
                        // recolouring throws.
                        itemEvent.CurrentForm.Freeze(false);
                    }
                }
            }
            else if (itemEvent.ItemUID == "autoSelAll")
            {
                var selectOptItem = itemEvent.CurrentForm.Items.Item("16");
                var okItem = itemEvent.CurrentForm.Items.Item("1");
                var selectionModeCombo = (ComboBox)itemEvent.CurrentForm.Items.Item("1470000055").Specific;
                var gridMatrix = (Matrix)itemEvent.CurrentForm.Items.Item("3").Specific;
                try
                {
                    // The guard resource is set before any simulated click and removed in the
                    // finally block, so it exists while those clicks raise their own events and is
                    // cleared even if one of them throws.
                    itemEvent.CurrentForm.Freeze(true);
                    FormDataHolder.SetResource("goodsIssueAutoSelectAllGuard", "guard", true);
                    // Caches AutoIssMtd per warehouse code for this button press only; each press
                    // builds a new dictionary.
                    Dictionary<string, int> whsCodeAutoAllocValues = new Dictionary<string, int>();
                    for (int i = 1; i <= gridMatrix.RowCount; i++)
                    {
                        // Clicking the column "0" cell makes row i current before its value is
                        // read and a selection is made for it.
                        gridMatrix.Columns.Item("0").Cells.Item(i).Specific.Click();
                        // Parses with the invariant culture, so "12.5" parses but "12,5" fails; a
                        // failed parse leaves 0, and rows whose value is 0 get no selection.
                        _ = double.TryParse((gridMatrix.GetCellSpecific("55", i) as EditText).Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double InputAvailbleValue);
                        if (InputAvailbleValue != 0)
                        {
                            // Item "16" is pressed when visible; only when it is hidden and the
                            // combo is shown is the combo set from the warehouse setting. If
                            // neither is visible, nothing is selected for the row.
                            if (selectOptItem.Visible)
                            {
                                selectOptItem.Click(BoCellClickType.ct_Regular);
                            }
                            else if (selectionModeCombo.Item.Visible)
                            {
                                var whsCode = (gridMatrix.GetCellSpecific("3", i) as EditText).Value;
                                SelectCorrectlyWithOWHSValue(selectionModeCombo, whsCodeAutoAllocValues, whsCode);
                            }
                            // Item "1" is pressed after a row's selection only if the form is in
                            // update mode at that moment.
                            if (itemEvent.CurrentForm.Mode == BoFormMode.fm_UPDATE_MODE)
                            {
                                okItem.Click(BoCellClickType.ct_Regular);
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

        /// <summary>
        /// autoIssueValue starts at 99, which matches no case, so a warehouse with no OWHS record
        /// leads to combo value "1". Such a warehouse is not cached, so OWHS is queried again for
        /// each later row with that code.
        /// </summary>
        private void SelectCorrectlyWithOWHSValue(ComboBox selectionModeCombo, Dictionary<string, int> whsCodeAutoAllocValues, string whsCode)
        {
            int autoIssueValue = 99;

            if (!whsCodeAutoAllocValues.ContainsKey(whsCode))
            {
                var qm = new QueryManager();
                qm.SimpleTableName = "OWHS";
                qm.SetSimpleResultFields(new string[] { "WhsCode", "AutoIssMtd" });
                qm.SetSimpleWhereFields(new string[] { "WhsCode" });
                // WhsCode is the only where field, bound to the code read from the cell.
                using (var rs = qm.ExecuteSimpleParameters("", new object[] { whsCode }))
                {
                    if (rs.RecordCount > 0)
                    {
                        rs.MoveFirst();
                        // The key is the warehouse code as read from the cell, so the lookup
                        // below and later rows with the same cell text find it.
                        whsCodeAutoAllocValues.Add(whsCode, rs.Fields.Item("AutoIssMtd").Value);
                    }
                }
            }

            if (whsCodeAutoAllocValues.ContainsKey(whsCode))
            {
                autoIssueValue = whsCodeAutoAllocValues[whsCode];
            }

            // Maps AutoIssMtd to a combo value, not in order. 4 selects "6", 5 selects "8", 6
            // selects "9" and 7 selects "7". Any value outside 0 to 7 selects "1".
            switch (autoIssueValue)
            {
                case 0: /* FIFO */
                    selectionModeCombo.Select("2", BoSearchKey.psk_ByValue); // Select FIFO
                    break;
                case 1: /* LIFO */
                    selectionModeCombo.Select("3", BoSearchKey.psk_ByValue); // Select LIFO
                    break;
                case 2: /* Cheapest First */
                    selectionModeCombo.Select("4", BoSearchKey.psk_ByValue); // Select Cheapest First
                    break;
                case 3: /* Most Expensive First */
                    selectionModeCombo.Select("5", BoSearchKey.psk_ByValue); // Select Most Expensive First
                    break;
                case 4: /* Proportional (by Available) */
                    selectionModeCombo.Select("6", BoSearchKey.psk_ByValue); // Select Proportional
                    break;
                case 5: /* None*/
                    selectionModeCombo.Select("8", BoSearchKey.psk_ByValue); // Select Manual
                    break;
                case 6: /* By Shelf */
                    selectionModeCombo.Select("9", BoSearchKey.psk_ByValue); // Select By Shelf
                    break;
                case 7: /* By Total Capacity */
                    selectionModeCombo.Select("7", BoSearchKey.psk_ByValue); // Select By Total capacity
                    break;
                default:
                    selectionModeCombo.Select("1", BoSearchKey.psk_ByValue); // Select Deafult
                    break;
            }
        }


        /// <summary>
        /// Freezes only for rows 1 to RowCount−1; OnItemPressedAfter unfreezes for rows 1 to
        /// RowCount.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "3")
            {
                var matrix = (Matrix)itemEvent.CurrentForm.Items.Item("3").Specific;
                if (itemEvent.Row > 0 && itemEvent.Row < matrix.RowCount)
                {
                    //basically this prevents UI update on row change...
                    itemEvent.CurrentForm.Freeze(true);
                }
            }
        }
        private void DocumentMatrixRowChanged(PItemEvent itemeEvent)
        {
            var matrix = (Matrix)itemeEvent.CurrentForm.Items.Item("3").Specific;
            var issueType = string.Empty;
            var IssueVisible = string.Empty;

            var Query = new QueryManager();
            Query.SimpleTableName = "@DORBEFEN_CONFIG";
            Query.SimpleReultFields = new[] { "U_ManIssType", "U_ManIssVis" };
            using (var rs = Query.ExecuteSimpleParameters(string.Empty))
            {
                // Fields are read by position, in the order of SimpleReultFields: 0 is
                // U_ManIssType and 1 is U_ManIssVis.
                issueType = rs.Fields.Item(0).Value;
                IssueVisible = rs.Fields.Item(1).Value;
            }

            // issueType becomes the type argument and IssueVisible the mode argument of
            // ObtainAvilbleColors.
            ColourAvcailbleBatches(itemeEvent, issueType, IssueVisible);
        }
        private void ColourAvcailbleBatches(PItemEvent itemevent, string issueType, string IssueVisible)
        {
            var PFBatch = Color.FromArgb(255, 0, 0);
            // Packs RGB into the integer SetRowFontColor takes, with red in the low byte and blue
            // in the high byte; (255,0,0) gives 255.
            int ClrPFBatch = (PFBatch.R | PFBatch.G << 8) | (PFBatch.B << 16);

            var OutPut = Color.FromArgb(0, 19, 127);
            // (0,19,127) gives 0 + 19×256 + 127×65536 = 8327936.
            int ClrOutput = (OutPut.R | OutPut.G << 8) | (OutPut.B << 16);

            var grey = Color.FromArgb(160, 160, 160);
            // (160,160,160) gives 160 + 40960 + 10485760 = 10526880.
            int ClrGrey = (grey.R | grey.G << 8) | (grey.B << 16);


            var mtx = (Matrix)itemevent.CurrentForm.Items.Item("4").Specific;
            // The loop index is zero-based, while matrix rows are one-based, hence i + 1. Grey
            // outranks red and red outranks green; a row with no flag gets colour 0, which packs
            // (0,0,0).
            for (int i = 0; i < mtx.VisualRowCount; i++)
            {
                var GrayOut = false;
                var red = false;
                var green = false;
                ObtainAvilbleColors(mtx, issueType, IssueVisible, out GrayOut, out red, out green, i, AvailbeColumnsOrder);
                if (GrayOut)
                {
                    mtx.CommonSetting.SetRowFontColor(i + 1, ClrGrey);
                }
                else if (red)
                {
                    mtx.SerializeAsXML(BoMatrixXmlSelect.mxs_All);
                    mtx.CommonSetting.SetRowFontColor(i + 1, ClrPFBatch);
                }
                else if (green)
                {
                    mtx.CommonSetting.SetRowFontColor(i + 1, ClrOutput);
                }
                else
                {
                    mtx.CommonSetting.SetRowFontColor(i + 1, 0);
                }
            }
        }

        /// <summary>
        /// rowNr is zero-based and each cell read adds 1. Grey can only be set when mode is "D" and
        /// type is not "N". When it is set, the method returns before reading any dates.
        /// </summary>
        private void ObtainAvilbleColors(Matrix mtx, string type, string mode, out bool GrayOut
            , out bool red, out bool green, int rowNr, Dictionary<string, int> columnrepresentation)
        {
            GrayOut = false;
            red = false;
            green = false;
            string cell = string.Empty;
            //Avaialbe batches additional visual cues
            if (mode == "D" && type != "N")
            {
                // The status column may be an EditText or a ComboBox; for a ComboBox its selected
                // value is used.
                var status = mtx.GetCellSpecific(columnrepresentation["Status"], rowNr + 1) is EditText
                    ? (mtx.GetCellSpecific(columnrepresentation["Status"], rowNr + 1) as EditText).Value.Trim()
                    : (mtx.GetCellSpecific(columnrepresentation["Status"], rowNr + 1) as ComboBox).Selected.Value
                        .Trim();

                // Type "B" greys status "1" or "2", "L" greys "2" and "A" greys "1". For example,
                // type "B" with status "2" returns grey without reading any dates.
                switch (type)
                {
                    //Manual Batch Issue
                    case "B":
                        if (status == "1" || status == "2")
                        {
                            GrayOut = true;
                            return;
                        }
                        break;
                    //Logical Warehouse Issue
                    case "L":
                        if (status == "2")
                        {
                            GrayOut = true;
                            return;
                        }
                        break;
                    //Automatic Batch and Logical Warehouse Issue
                    case "A":
                        if (status == "1")
                        {
                            GrayOut = true;
                            return;
                        }
                        break;
                    default:
                        GrayOut = false;
                        break;
                }
            }

            // A non-empty ExpDate must be in yyyyMMdd form, or ParseExact throws FormatException.
            cell = (mtx.GetCellSpecific(columnrepresentation["ExpDate"], rowNr + 1) as EditText).Value;
            // An empty expiry date becomes DateTime.MaxValue, which is never at or before the
            // company date, so a batch with no expiry is not shown red.
            var DateExp = (!string.IsNullOrEmpty(cell))
                ? DateTime.ParseExact(cell, "yyyyMMdd", CultureInfo.InvariantCulture)
                : DateTime.MaxValue;


            // On-or-before counts, so a batch expiring on the company date itself is red.
            if (DateExp <= ConnectionHolder.GetCompanyDate())
            {
                red = true;
            }
            if (!red)
            {
                cell = mtx.GetCellSpecific(columnrepresentation["U_WCoDate"], rowNr + 1).Value;

                // An empty U_WCoDate becomes MinValue, which the check below excludes explicitly.
                DateTime Conform = !string.IsNullOrEmpty(cell)
                    ? DateTime.ParseExact(cell, "yyyyMMdd", CultureInfo.InvariantCulture)
                    : DateTime.MinValue;

                cell = mtx.GetCellSpecific(columnrepresentation["U_WExDate"], rowNr + 1).Value;

                DateTime ConExp = !string.IsNullOrEmpty(cell)
                    ? DateTime.ParseExact(cell, "yyyyMMdd", CultureInfo.InvariantCulture)
                    : DateTime.MinValue;
                // Green is withheld if either U_WCoDate or U_WExDate lies after the company date.
                // An empty U_WExDate is MinValue, which is never after it, so a row with both
                // dates empty or past turns green.
                if (Conform != DateTime.MinValue && Conform > ConnectionHolder.GetCompanyDate())
                {
                    green = false;
                    return;
                }

                if (ConExp > ConnectionHolder.GetCompanyDate())
                {
                    green = false;
                    return;
                }

                green = true;
            }
        }

        /// <summary>
        /// Works like ColourAvcailbleBatches but on matrix "5" with SelectedColumnsOrder. Each
        /// row's data is cleared with ClearRowData before its cells are read for the flags.
        /// </summary>
        private void ColourSelectedBatches(PItemEvent itemevent, string issueType, string IssueVisible)
        {
            var PFBatch = Color.FromArgb(255, 0, 0);
            int ClrPFBatch = (PFBatch.R | PFBatch.G << 8) | (PFBatch.B << 16);

            var OutPut = Color.FromArgb(0, 19, 127);
            int ClrOutput = (OutPut.R | OutPut.G << 8) | (OutPut.B << 16);


            var grey = Color.FromArgb(160, 160, 160);
            int ClrGrey = (grey.R | grey.G << 8) | (grey.B << 16);
            var mtx = (Matrix)itemevent.CurrentForm.Items.Item("5").Specific;
            for (int i = 0; i < mtx.VisualRowCount; i++)
            {
                mtx.ClearRowData(i + 1);
                var GrayOut = false;
                var red = false;
                var green = false;
                ObtainAvilbleColors(mtx, issueType, IssueVisible, out GrayOut, out red, out green, i, SelectedColumnsOrder);
                if (GrayOut)
                {
                    mtx.CommonSetting.SetRowFontColor(i + 1, ClrGrey);
                }
                else if (red)
                {
                    mtx.CommonSetting.SetRowFontColor(i + 1, ClrPFBatch);
                }
                else if (green)
                {
                    mtx.CommonSetting.SetRowFontColor(i + 1, ClrOutput);
                }
                else
                {
                    mtx.CommonSetting.SetRowFontColor(i + 1, 0);
                }
            }
        }

        /// <summary>
        /// Clearing first means a repeat call rebuilds both maps from the current columns.
        /// </summary>
        private void ObtainColumnsPositions(PItemEvent itemEvent)
        {
            AvailbeColumnsOrder.Clear();
            SelectedColumnsOrder.Clear();
            var Availbe = (Matrix)itemEvent.CurrentForm.Items.Item("4").Specific;
            var Columns = Availbe.Columns;
            for (int i = 0; i < Columns.Count; i++)
            {
                var Alis = Columns.Item(i).DataBind.Alias;
                // Columns with an empty alias are left out, and for a repeated alias only the
                // first, lowest index is kept.
                if (!string.IsNullOrEmpty(Alis) && !AvailbeColumnsOrder.ContainsKey(Alis))
                {
                    AvailbeColumnsOrder.Add(Alis, i);
                }
            }
            var Selected = (Matrix)itemEvent.CurrentForm.Items.Item("5").Specific;
            Columns = Selected.Columns;
            for (int i = 0; i < Columns.Count; i++)
            {
                var Alis = Columns.Item(i).DataBind.Alias;
                if (!string.IsNullOrEmpty(Alis) && !SelectedColumnsOrder.ContainsKey(Alis))
                {
                    SelectedColumnsOrder.Add(Alis, i);
                }
            }
        }

        /// <summary>
        /// Returns true only when FormTypeEx is exactly "42".
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            if (!(itemEvent.FormTypeEx == "42"))
                return false;
            return true;
        }

        /// <summary>
        /// Takes column indexes and the company date directly instead of alias maps and
        /// ConnectionHolder. rowNo is used as given, so the caller passes a one-based row.
        /// </summary>
        private  void ObtainAvilbleColors(Matrix mtx, string type, string mode, out bool isGray, out bool isRed, out bool isGreen, int rowNo, int statusId, int expDateId, int wCoDate, int wExDate, DateTime companyDate)
        {
            isGray = isRed = isGreen = false;
            if (mode == "D" && type != "N")
            {
                object s = mtx.GetCellSpecific(statusId, rowNo);
                var sValue = ((s is EditText) ? (s as EditText).Value : (s as ComboBox).Selected.Value).Trim();

                // Here type "B" greys a status that is neither "1" nor "2", and "A" greys any
                // status other than "1"; "L" greys "2" as in the alias-based overload.
                switch (type)
                {
                    case "B":
                        if (!(sValue == "1" || sValue == "2"))
                        {
                            isGray = true;
                        }
                        break;
                    case "L":
                        if (sValue == "2")
                        {
                            isGray = true;
                        }
                        break;
                    case "A":
                        if (!(sValue == "1"))
                        {
                            isGray = true;
                        }
                        break;
                    default:
                        isGray = false;
                        break;
                }

            }
            if (isGray)
                return;

            string expDateString = (mtx.GetCellSpecific(expDateId, rowNo) as EditText).Value;
            // An empty expiry becomes MinValue, which is always at or before companyDate, so in
            // this overload a batch with no expiry date is marked red.
            DateTime expDate = string.IsNullOrEmpty(expDateString) ? DateTime.MinValue : DateTime.ParseExact(expDateString, "yyyyMMdd", CultureInfo.InvariantCulture);
            if (expDate <= companyDate)
            {
                isRed = true;
            }
            if (!isRed)
            {
                string wCoDateString = (mtx.GetCellSpecific(wCoDate, rowNo) as EditText).Value;
                DateTime wCoDate2 = string.IsNullOrEmpty(wCoDateString) ? DateTime.MinValue : DateTime.ParseExact(wCoDateString, "yyyyMMdd", CultureInfo.InvariantCulture);

                string wExDateString = (mtx.GetCellSpecific(wExDate, rowNo) as EditText).Value;
                DateTime wExDate2 = string.IsNullOrEmpty(wExDateString) ? DateTime.MinValue : DateTime.ParseExact(wExDateString, "yyyyMMdd", CultureInfo.InvariantCulture);

                // Green is withheld when either date is set and later than companyDate; otherwise,
                // once not red, the row is green.
                if ((wCoDate2 != DateTime.MinValue && wCoDate2 > companyDate) || wExDate2 != DateTime.MinValue && wExDate2 > companyDate)
                {
                    isGreen = false;
                    return;
                }
                isGreen = true;
            }
        }
    }
}
