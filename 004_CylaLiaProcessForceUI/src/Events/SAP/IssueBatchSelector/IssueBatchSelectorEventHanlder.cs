/*
 * Handles item events for SAP forms of type "42". On load it maps the column aliases of matrix "4"
 * to column indices. It then sets the font colour of two columns on each row of matrix "4", based
 * on a config row, each row's status and its dates. It also adds an "Auto Select All" button left
 * of item "16" and moves item "11" further left. Pressing a row of matrix "3" repeats the
 * colouring. The new button steps through every row of matrix "3" and clicks the form's own
 * controls, choosing the selection mode from each row's warehouse. The column map is kept on the
 * instance and must be built before any colouring.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using System;
using System.Collections.Generic;
using System.Windows;
using SAPbouiCOM;
using System.Data;
using CylaLia.Core.DI.Database;
using System.Linq;
using CylaLia.Core.DI.Tools;
using System.Xml.Linq;
using DataTable = System.Data.DataTable;
using System.Drawing;
using System.Globalization;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Company;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.SAP.IssueBatchSelector
{
    [EnableEvent("42")]
    public class IssueBatchSelectorEventHanlder : ApplicationItemEvent
    {
        /// <summary>
        /// Both column maps start empty and are filled only by ObtainColumnsPositions.
        /// </summary>
        public IssueBatchSelectorEventHanlder()
        {
            AvailbeColumnsOrder = new Dictionary<string, int>();
            SelectedColumnsOrder = new Dictionary<string, int>();
        }

        /// <summary>
        /// Order matters: ObtainColumnsPositions must fill AvailbeColumnsOrder before
        /// DocumentMatrixRowChanged reads it. The button is added last, so the colouring does not
        /// depend on it. The finally block unfreezes the form even if any step throws.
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
        /// Sizes and places the new button against item "16". For example, if "16" is 100 wide at
        /// left 500, the new button is 120 wide at left 500 - 120 - 2 = 378. It shares the same top
        /// and height. Items.Add uses the fixed UID "autoSelAll", which OnItemPressedAfter matches
        /// on.
        /// </summary>
        private static void AddAutoSelectAllButton(PItemEvent itemEvent)
        {
            itemEvent.CurrentForm.Items.Add("autoSelAll", BoFormItemTypes.it_BUTTON);
            Button toSelSelected = itemEvent.CurrentForm.Items.Item("autoSelAll").Specific;
            Button tosel = itemEvent.CurrentForm.Items.Item("16").Specific;
            toSelSelected.Caption = "Auto Select All";
            toSelSelected.Item.Width = (int)(tosel.Item.Width * 1.20);
            toSelSelected.Item.Height = tosel.Item.Height;
            toSelSelected.Item.Top = tosel.Item.Top;
            toSelSelected.Item.Left = tosel.Item.Left - toSelSelected.Item.Width - 2;

            MoveCreateButton(itemEvent);
        }

        /// <summary>
        /// Despite the local name, createBtn is the "autoSelAll" button, so this must run after it
        /// is placed. Item "11" keeps its width and moves to end 2 pixels left of that button,
        /// leaving the buttons in a row with 2-pixel gaps.
        /// </summary>
        private static void MoveCreateButton(PItemEvent itemEvent)
        {
            Button createBtn = itemEvent.CurrentForm.Items.Item("autoSelAll").Specific;
            Button createRightBtn = itemEvent.CurrentForm.Items.Item("11").Specific;

            createRightBtn.Item.Left = createBtn.Item.Left - createRightBtn.Item.Width - 2;
        }

        /// <summary>
        /// Two branches: a row press in matrix "3" repeats the colouring, and a press of
        /// "autoSelAll" runs the auto-selection loop. Any other item is ignored here.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "3")
            {
                Matrix stockBatchesToIssueMatrix = itemEvent.CurrentForm.Items.Item("3").Specific;

                // Row must lie in 1..RowCount, so header clicks (row 0 or below) do nothing. The
                // finally block undoes the Freeze(true) that OnItemPressedBefore applies to the
                // row.
                if (itemEvent.Row > 0 && itemEvent.Row <= stockBatchesToIssueMatrix.RowCount)
                {
                    try
                    {
                        DocumentMatrixRowChanged(itemEvent);
                    }
                    finally
                    {
                        itemEvent.CurrentForm.Freeze(false);
                    }
                }
            }
            else if (itemEvent.ItemUID == "autoSelAll")
            {
                Item tomanual = itemEvent.CurrentForm.Items.Item("16");
                Item ok = itemEvent.CurrentForm.Items.Item("1");
                ComboBox selectionModeCombo = itemEvent.CurrentForm.Items.Item("1470000055").Specific;
                Matrix stockBatchesToIssueMatrix = itemEvent.CurrentForm.Items.Item("3").Specific;
                // The form stays frozen for the whole loop so that the many clicks do not redraw.
                // The finally block both unfreezes it and clears the guard resource.
                try
                {
                    itemEvent.CurrentForm.Freeze(true);
                    // The "goodsIssueAutoSelectAllGuard" resource exists only while this loop
                    // runs, and the finally block below always removes it.
                    FormDataHolder.SetResource("goodsIssueAutoSelectAllGuard", "guard", true);
                    // The per-warehouse cache lives for one button press, so OWHS is queried at
                    // most once per warehouse code found in each pass.
                    Dictionary<string, int> whsCodeAutoAllocValues = new Dictionary<string, int>();
                    for (int i = 1; i <= stockBatchesToIssueMatrix.RowCount; i++)
                    {
                        // Clicking the row-header cell makes row i the current row, so the
                        // following clicks on "16", the combo and "1" act on that row.
                        stockBatchesToIssueMatrix.Columns.Item("0").Cells.Item(i).Click();
                        double val2;
                        // The quantity in column "55" is parsed with the invariant culture. A
                        // value that fails to parse leaves val2 at 0, so that row is skipped like
                        // a row with a zero quantity.
                        double.TryParse((stockBatchesToIssueMatrix.GetCellSpecific("55", i) as EditText).Value, NumberStyles.Float, CultureInfo.InvariantCulture, out val2);

                        if (val2!= 0.0)
                        {
                            // Either "16" is clicked when visible, or the mode combo is set when
                            // it is shown instead; if neither is visible, only the update-mode
                            // check below can act.
                            if (tomanual.Visible)
                            {
                                tomanual.Click();
                            }
                            //else and ready for auto selection
                            else if (selectionModeCombo.Item.Visible == true)
                            {
                                string whsCode = (stockBatchesToIssueMatrix.GetCellSpecific("3", i) as EditText).Value;
                                SelectCorrectlyWithOWHSValue(selectionModeCombo, whsCodeAutoAllocValues, whsCode);
                            }
                            // "1" is clicked only when the form is in update mode, which is how
                            // each row's selection is committed before moving to the next row.
                            if (itemEvent.CurrentForm.Mode == BoFormMode.fm_UPDATE_MODE)
                            {
                                ok.Click();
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
        /// Maps the warehouse's AutoIssMtd value to a combo value, caching it per warehouse code in
        /// the caller's dictionary. If OWHS has no row for the code, nothing is cached, manual
        /// stays 99 and the combo gets "1". The query then runs again for that code on every later
        /// row.
        /// </summary>
        private void SelectCorrectlyWithOWHSValue(ComboBox selectionModeCombo, Dictionary<string, int> whsCodeAutoAllocValues, string whsCode)
        {
            var manual = 99;
            if (!whsCodeAutoAllocValues.ContainsKey(whsCode))
            {
                var query = new QueryManager() { SimpleTableName = "OWHS" };
                query.SetSimpleResultFields("WhsCode", "AutoIssMtd");
                query.SetSimpleWhereFields("WhsCode");
                using (var rs = query.ExecuteSimpleParameters("", whsCode))
                {
                    if (rs.RecordCount > 0)
                    {
                        rs.MoveFirst();
                        // The cache key is the WhsCode read back from OWHS, and the check below
                        // uses the code from the matrix. The cached value is used only when the
                        // two strings match exactly.
                        whsCodeAutoAllocValues.Add(rs.Fields.Item("WhsCode").Value, rs.Fields.Item("AutoIssMtd").Value);
                    }
                }
            }
            if (whsCodeAutoAllocValues.ContainsKey(whsCode)) manual = whsCodeAutoAllocValues[whsCode];

            // The mapping is not one-to-one in order: for example AutoIssMtd 5 selects "8", 6
            // selects "9" and 7 selects "7". Any value outside 0–7 falls to "1".
            switch (manual)
            {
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
                case 99:
                default: selectionModeCombo.Select("1", BoSearchKey.psk_ByValue);
                    break;
            }
        }

        /// <summary>
        /// Freezes before SAP processes a row press in matrix "3", and OnItemPressedAfter unfreezes
        /// after recolouring. The bound here is Row &lt; RowCount, while the after handler uses
        /// &lt;=.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "3")
            {
                Matrix stockBatchesToIssueMatrix = itemEvent.CurrentForm.Items.Item("3").Specific;
                if (itemEvent.Row > 0 && itemEvent.Row < stockBatchesToIssueMatrix.RowCount)
                {
                    itemEvent.CurrentForm.Freeze(true);
                }

            }
        }

        /// <summary>
        /// Maps a column's DataBind alias in matrix "4" to its zero-based index. It is rebuilt on
        /// each form load and read by ColourAvcailbleBatches.
        /// </summary>
        Dictionary<string, int> AvailbeColumnsOrder;
        Dictionary<string, int> SelectedColumnsOrder;

        private  void DocumentMatrixRowChanged(PItemEvent itemeEvent)
        {
            Matrix docMatrix = itemeEvent.CurrentForm.Items.Item("3").Specific;
            string issueType = (string.Empty);
            string IssueVisible = (string.Empty);
            bool isNoColourBatch = false;
            // The first row of @DORBEFEN_CONFIG supplies the manual issue type, the visibility mode
            // and the no-colour flag.
            using (var rs = new QueryManager() { SimpleTableName = "@DORBEFEN_CONFIG", SimpleReultFields = new string[] { "U_ManIssType", "U_ManIssVis", "U_NoColorBatches" } }.ExecuteSimpleParameters(string.Empty))
            {
                issueType = rs.Fields.Item(0).Value;
                IssueVisible = rs.Fields.Item(1).Value;
                isNoColourBatch = StringComparer.CurrentCultureIgnoreCase.Equals(rs.Fields.Item(2).Value, "Y");
            }

            if (isNoColourBatch)
                return;

            ColourAvcailbleBatches(itemeEvent, issueType, IssueVisible);
        }

        /// <summary>
        /// Indexing AvailbeColumnsOrder throws KeyNotFoundException if matrix "4" has no column
        /// bound to one of the six aliases. An empty matrix returns early, but the finally block
        /// still unfreezes and releases the COM objects.
        /// </summary>
        private  void ColourAvcailbleBatches(PItemEvent itemevent, string issueType,string IssueVisible)
        {
            var Form = itemevent.CurrentForm;
            var Items = Form.Items;
            var Item = Items.Item("4");
            Matrix mtx = Item.Specific;
            var commonSettings = mtx.CommonSetting;

            var count = mtx.VisualRowCount;
            try
            {
                if (count == 0) return;

                Form.Freeze(true);
                int numberColumnId = AvailbeColumnsOrder["DistNumber"];
                int ItemCodeColumnId = AvailbeColumnsOrder["SYS_81"];
                int statusId = AvailbeColumnsOrder["Status"];
                int expDateId = AvailbeColumnsOrder["ExpDate"];
                int wCoDateId = AvailbeColumnsOrder["U_WCoDate"];
                int wExDateId = AvailbeColumnsOrder["U_WExDate"];

                // The colours are packed with red in the low byte, green in the next and blue in
                // the high byte. Red gives 255, gray (160,160,160) gives 160 + 160·256 + 160·65536
                // = 10526880, and the value held in green (0,19,127) gives 19·256 + 127·65536 =
                // 8327936.
                Color color = Color.FromArgb(255, 0, 0);
                int red = color.R | (color.G << 8) | (color.B << 16);
                color = Color.FromArgb(0, 19, 127);
                int green = color.R | (color.G << 8) | (color.B << 16);
                color = Color.FromArgb(160, 160, 160);
                int gray = color.R | (color.G << 8) | (color.B << 16);


                var companyDate = ConnectionHolder.GetCompanyDate();

                var colorsList = new List<Tuple<int, int>>();
                // Matrix rows are 1-based, hence i + 1. Gray wins over red, and red wins over
                // green; a row with none of these gets colour 0.
                for (int i = 0; i < count; i++)
                {
                    bool isGray, isRed, isGreen;

                    ObtainAvilbleColors(mtx, issueType, IssueVisible, out isGray, out isRed, out isGreen, i + 1, statusId, expDateId, wCoDateId, wExDateId, companyDate);
                    if (isGray)
                    {
                        colorsList.Add(Tuple.Create<int, int>(i + 1, gray));
                    }
                    else if (isRed)
                    {
                        colorsList.Add(Tuple.Create<int, int>(i + 1, red));

                    }
                    else
                    {
                        colorsList.Add(Tuple.Create<int, int>(i + 1, isGreen ? green : 0));
                    }
                }

                // All rows are gathered into one CommonSetting XML document, so one UpdateFromXML
                // call sets the font colour of the DistNumber and SYS_81 cells on every row.
                XElement root = new XElement("CommonSetting");
                XElement xRows = new XElement("Rows");
                root.Add(xRows);

                foreach (Tuple<int, int> item in colorsList)
                {
                    XElement row = new XElement("Row", new XAttribute("rowNum", item.Item1));

                    XElement xcells = new XElement("Cells");
                    xcells.Add(new XElement("Cell",
                        new XAttribute("colNum", numberColumnId),
                        new XAttribute("fontColor", item.Item2)
                        ));
                    xcells.Add(new XElement("Cell",
                        new XAttribute("colNum", ItemCodeColumnId),
                        new XAttribute("fontColor", item.Item2)
                        ));

                    row.Add(xcells);
                    xRows.Add(row);
                }

                commonSettings.UpdateFromXML(root.ToString());
            }
            finally
            {
                Form.Freeze(false);
                Memory.ReleaseComObject(commonSettings, mtx, Item, Items);
            }
        }

        /// <summary>
        /// Sets at most one flag true, checked in order. The status check can make a row gray;
        /// otherwise the expiry date can make it red; otherwise the waiting dates decide green.
        /// Dates are parsed as "yyyyMMdd", and any other non-empty format throws FormatException.
        /// </summary>
        private  void ObtainAvilbleColors(Matrix mtx, string type, string mode, out bool isGray, out bool isRed, out bool isGreen, int rowNo, int statusId, int expDateId, int wCoDate, int wExDate, DateTime companyDate)
        {
            isGray = isRed = isGreen = false;
            // The status check applies only in mode "D" with a type other than "N". Any other type
            // value leaves isGray false.
            if (mode == "D" && type != "N")
            {
                object s = mtx.GetCellSpecific(statusId, rowNo);
                // The status cell may be an EditText or a ComboBox, and the value is trimmed
                // before comparison.
                var sValue = ((s is EditText) ? (s as EditText).Value : (s as ComboBox).Selected.Value).Trim();

                switch (type)
                {
                    // Type "B" keeps statuses "1" and "2", "L" grays only "2", and "A" keeps only
                    // "1".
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
            DateTime expDate = string.IsNullOrEmpty(expDateString) ? DateTime.MinValue : DateTime.ParseExact(expDateString, "yyyyMMdd", CultureInfo.InvariantCulture);
            // Because of <=, an expiry equal to the company date counts as expired. An empty
            // expiry becomes DateTime.MinValue, which is always <= the company date, so a row
            // without an expiry date is red.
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

                // A waiting-for-completion or waiting-for-expiry date after the company date
                // leaves the row not green; the caller then gives it colour 0 (black).
                if ((wCoDate2 != DateTime.MinValue && wCoDate2 > companyDate) || wExDate2 != DateTime.MinValue && wExDate2 > companyDate)
                {
                    isGreen = false;
                    return;
                }
                isGreen = true;
            }
        }

        /// <summary>
        /// Both maps are cleared first, so repeated form loads do not leave stale indices. For
        /// duplicate aliases the first column wins, and unbound columns with an empty alias are
        /// skipped.
        /// </summary>
        private void ObtainColumnsPositions(PItemEvent itemEvent)
        {
            AvailbeColumnsOrder.Clear();
            SelectedColumnsOrder.Clear();

            SAPbouiCOM.Matrix availableMtx = itemEvent.CurrentForm.Items.Item("4").Specific;
            SAPbouiCOM.Columns availableColumns = availableMtx.Columns;
            for (int i = 0; i < availableColumns.Count; i++)
            {
                string key = availableColumns.Item(i).DataBind.Alias;
                if (!string.IsNullOrEmpty(key) && !AvailbeColumnsOrder.ContainsKey(key))
                {
                    AvailbeColumnsOrder.Add(key, i);
                }
            }
            SAPbouiCOM.Matrix selectedMtx = itemEvent.CurrentForm.Items.Item("5").Specific;
            SAPbouiCOM.Columns SelectedColumns = availableMtx.Columns;
            for (int i = 0; i < SelectedColumns.Count; i++)
            {
                string key = availableColumns.Item(i).DataBind.Alias;
                if (!string.IsNullOrEmpty(key) && !SelectedColumnsOrder.ContainsKey(key))
                {
                    SelectedColumnsOrder.Add(key, i);
                }
            }
        }

        /// <summary>
        /// Restricts this handler to forms whose FormTypeEx is "42".
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool result = false;

            result = itemEvent.FormTypeEx == "42";
            return result;
        }
    }
}
