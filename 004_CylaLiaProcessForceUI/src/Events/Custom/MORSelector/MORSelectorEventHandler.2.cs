/*
 * Handles item events on DORBEFEN_MORSS forms, whose grid "morOrdrs" lists manufacturing orders
 * with a "Close" flag per row. Buttons "11" and "12" and the combo on "11" collect the DocEntry
 * values of rows flagged "Y". One path stores that list as a shared resource and opens the
 * "GantChart" form. The other loads every order into MultiScheduleParameters, places the result in
 * static fields of MORScheduleResultsForm and then dispatches DORBEFEN_MORSEMRESH. Clicking the
 * "Close" header toggles every row between Y and N, and link presses on grid columns open the
 * related order, item, BOM or routing form instead of the default link.
 */
using CylaLia.Core.CRM.ResultObjects;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.ProgressBars;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Scheduling;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.Database.DocumentStaticData;
using System.Xml.Linq;
using CylaLia.ProcessForce.UI.Forms.Custom.MORScheduleResults;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Tools.Schedule;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.Tools.DataLayerObjects;
using static CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Tools.StaticClasses;

namespace CylaLia.ProcessForce.UI.Events.Custom.MORSelector
{
    [EnableEvent("DORBEFEN_MORSS")]
    public class MORSelectorEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Keyed by visual row index, with the value (1,0) for a Close selection and (0,1) for a
        /// Finish selection. It is filled only by FillColumnRowspol, which empties it again at its
        /// end, and it is also cleared when the form closes.
        /// </summary>
        private readonly Dictionary<int, Tuple<int, int>> itemsToProcess = new Dictionary<int, Tuple<int, int>>();
        private BoGridSortType gridSortType = BoGridSortType.gst_Ascending;
        /// <summary>
        /// While true, the next click on the Close header sets all rows to "Y". Each header click
        /// flips it, so successive clicks alternate Y, N, Y.
        /// </summary>
        private bool selectAll = true;
        private readonly Dictionary<string, int> columnUidcolumnNumberDictionary;

        public MORSelectorEventHandler()
        {
            // Maps a column UID to the column number that FillColumnRowspol passes to
            // CommonSetting.GetCellEditable. A UID not in this map makes that lookup throw
            // KeyNotFoundException.
            columnUidcolumnNumberDictionary = new Dictionary<string, int>() { { "Close", 1 }, { "Finish", 2 } };
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID.Equals("12"))
            {
                var form = itemEvent.CurrentForm;
                var grid = form.Items.Item("morOrdrs").Specific as Grid;
                var rows = grid.Rows.Count;
                List<int> listOfMors = new List<int>();
                var dt = grid.DataTable;
                for (int i = 0; i < rows; i++)
                {
                    // Visual grid rows can differ from data table rows, for example after sorting,
                    // so each visual index is mapped before values are read.
                    var rowindex = grid.GetDataTableRowIndex(i);
                    string sel = dt.GetValue("Close", rowindex);
                    int DocEntry = dt.GetValue("DocEntry", rowindex);
                    // Keeps only flagged rows with a real key. Example: rows (Y,15), (N,16), (Y,0)
                    // give [15].
                    if (sel == "Y" && DocEntry != 0) listOfMors.Add(DocEntry);
                }

                OpenSchedulingBoard(listOfMors, form);
            }

            if (itemEvent.ItemUID.Equals("back"))
            {

                var form = itemEvent.CurrentForm;
                // Holds the UID of the form that opened this one; button 11 writes the same data
                // source on the GantChart form it opens.
                string parentUID = form.DataSources.UserDataSources.Item("parentUid").ValueEx;
                try
                {
                    // Brings the parent form to the front before this form closes; a missing
                    // parent throws here.
                    ConnectionHolder.Application.Forms.Item(parentUID).Select();
                }
                catch (Exception)
                {
                    // The parent form may already be closed; this form still closes.
                }
                form.Close();
            }

            if (itemEvent.ItemUID.Equals("cancel"))
            {
                itemEvent.CurrentForm.Close();
            }

            if (itemEvent.ItemUID.Equals("11"))
            {
                var grid = itemEvent.CurrentForm.Items.Item("morOrdrs").Specific as Grid;
                var rows = grid.Rows.Count;
                List<int> listOfMors = new List<int>();
                var dt = grid.DataTable;
                for (int i = 0; i < rows; i++)
                {
                    var rowindex = grid.GetDataTableRowIndex(i);
                    dynamic sel = dt.GetValue("Close", rowindex);
                    int DocEntry = dt.GetValue("DocEntry", rowindex);
                    // Rows with DocEntry 0 are skipped, as on the scheduling-board path.
                    if (sel == "Y" && DocEntry != 0) listOfMors.Add(DocEntry);
                }

                // With nothing selected, an error appears in the status bar and no resource is
                // stored.
                if (!listOfMors.Any())
                {
                    ConnectionHolder.Application.StatusBar.SetSystemMessage(Translation.GetTranslatedMessage("DORBEFEN_NoData"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    return;
                }

                // The list is placed in the shared holder under form "GantChart", key "List",
                // before the form is loaded.
                Core.UI.Tools.FormDataHolder.SetResource("GantChart", "List", listOfMors);
                // In the browser client the resource is still stored, but no form is loaded by
                // this handler.
                if (ConnectionHolder.Application.ClientType != BoClientType.ct_Browser)
                {
                    var frm = FormDispatcher.Dispatch("GantChart").LoadForm();
                    frm.DataSources.UserDataSources.Item("parentUid").ValueEx = FormUID;
                }
            }

            if (itemEvent.ItemUID.Equals("morOrdrs"))
            {
                var form = itemEvent.CurrentForm;
                // Row -1 is a click on the column header rather than on a cell.
                if (itemEvent.Row == -1 && itemEvent.ColUID.Equals("Close"))
                {
                    // The flag flips before the fill in one branch and after it in the other;
                    // either way each click alternates the value that is written.
                    if (selectAll)
                    {
                        selectAll = !selectAll;
                        FillColumnRows(itemEvent.ColUID, "Y");
                    }
                    else
                    {
                        FillColumnRows(itemEvent.ColUID, "N");
                        selectAll = !selectAll;
                    }

                    // Switches to update mode after the bulk change to the grid.
                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }

        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "11")
            {
                var form = itemEvent.CurrentForm;
                (form.Items.Item("11").Specific as ButtonCombo).Caption = Translation.GetTranslatedMessage("DORBEFEN_SELECT");
                var grid = form.Items.Item("morOrdrs").Specific as Grid;
                var rows = grid.Rows.Count;
                var listOfMors = new List<int>();
                var dt = grid.DataTable;
                for (int i = 0; i < rows; i++)
                {
                    var rowindex = grid.GetDataTableRowIndex(i);
                    string sel = dt.GetValue("Close", rowindex);
                    int DocEntry = dt.GetValue("DocEntry", rowindex);
                    if (sel == "Y" && DocEntry != 0)
                        listOfMors.Add(DocEntry);
                }

                OpenSchedulingBoard(listOfMors, form);
            }
        }

        private void OpenSchedulingBoard(List<int> ListOfMors, Form frm)
        {
            MultiScheduleParameters Parameters = new MultiScheduleParameters(string.Empty);
            // The bar gets Count+3 steps, while the text counts to Count+2. Example: 3 orders give
            // a maximum of 6, with texts "1/5", then "1/5" to "3/5" on the slow path, then "4/5".
            var pbManager = new ProgressBarManager(ConnectionHolder.Application, "DORBEFEN_CreateSchedulingReport", ListOfMors.Count + 3);
            try
            {
                pbManager.SetText($"{1}/{ListOfMors.Count + 2}");
                pbManager.NextPosition();
                int i = 0;
                i = GatManufacturingOrder(ListOfMors, Parameters, pbManager, i);
                // UpdateParents and SortMor run only after every order has been added.
                Parameters.UpdateParents();
                Parameters.SortMor();
                pbManager.NextPosition();
                pbManager.SetText($"{ListOfMors.Count + 1}/{ListOfMors.Count + 2}");
                var ScheduleResults = new ScheduleResults();

                // Each order gets a fresh GUID Key before it goes into the results. The cast to
                // the concrete ManufacturingOrder is needed because Key is set on that class, not
                // through the interface.
                foreach (CylaLia.ProcessForce.API.Documents.ManufacturingOrder.IManufacturingOrder mor in Parameters.InputList)
                {
                    (mor as CylaLia.ProcessForce.API.Documents.ManufacturingOrder.ManufacturingOrder).Key = System.Guid.NewGuid().ToString();
                }
                ScheduleResults.Results.AddRange(Parameters.InputList);
                pbManager.NextPosition();
                // The results form receives its title, mode and data through static properties, so
                // these are set before the form is dispatched below.
                MORScheduleResultsForm.Title = Translation.GetTranslatedMessage("DORBEFEN_SchedulingBoard");
                MORScheduleResultsForm.Mode = Mode.SemiCreationUpdate;
                MORScheduleResultsForm.ResultsToLoad = ScheduleResults;
            }
            finally
            {
                // Stops and disposes the bar even if loading throws. In that case the dispatch
                // after this block does not run.
                pbManager.Stop();
                pbManager.Dispose();
            }

            FormDispatcher.Dispatch($"DORBEFEN_MORSEMRESH").LoadForm();
        }

        private static int GatManufacturingOrder(List<int> ListOfMors, MultiScheduleParameters parameters,
            ProgressBarManager pbManager, int i)
        {
            // A Disabled data layer selects the bulk loader; any other state loads orders one
            // document at a time.
            if (DataLayer.GetLayerState("") == DataLayerState.Disabled)
            {
                return GetmanufacturingOrdersFast(ListOfMors, parameters, pbManager, ref i);
            }

            return GetmanufacturingOrdersSlow(ListOfMors, parameters, pbManager, ref i);
        }

        private static int GetmanufacturingOrdersSlow(List<int> ListOfMors, MultiScheduleParameters parameters, ProgressBarManager pbManager,
            ref int i)
        {
            foreach (var docEntry in ListOfMors)
            {
                // One document object is created and read by key per DocEntry, and the bar
                // advances once per order.
                IManufacturingOrder mor = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder);
                mor.GetByKey(docEntry.ToString());
                parameters.Add(mor);

                pbManager.NextPosition();
                // Pre-increment, so the first order shows "1/N+2" and the counter ends equal to
                // the number of orders.
                pbManager.SetText($"{++i}/{ListOfMors.Count + 2}");
            }

            return i;
        }

        private static int GetmanufacturingOrdersFast(List<int> ListOfMors, MultiScheduleParameters parameters, ProgressBarManager pbManager,
            ref int i)
        {
            // Fetches every order in one call, advancing neither the bar nor i, so i is returned
            // as passed.
            pbManager.SetText($"Collecting Data");
            foreach (var mor in BulkUdoConverter.GetBulkObjects<int, IManufacturingOrder>("", ObjectTypes.ManufacturingOrder,
                ListOfMors)
                    )
            {
                parameters.Add(mor);
            }

            return i;
        }

        private IManufacturingOrder GetManufacturingOrderUdo()
        {
            return UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (!itemEvent.ItemUID.Equals("morOrdrs")) return;
            var grid = itemEvent.CurrentForm.Items.Item("morOrdrs").Specific as Grid;
            // Maps the clicked visual row to its data table row, so every column below reads the
            // same record.
            int rowIndex = grid.GetDataTableRowIndex(itemEvent.Row);
            if (itemEvent.ColUID.Equals("DocEntry"))
            {
                dynamic DocEntry = grid.DataTable.GetValue("DocEntry", rowIndex);
                string docEntry = ConvertDynamicToString(DocEntry);
                FormOpener.OpenDocumentForm("DORBEFEN_6", docEntry, API.Core.ObjectTypes.ManufacturingOrder);
                // Suppressing the bubble stops the grid's own link handling after the custom form
                // has been opened.
                SetBubbleEvent(false);
            }

            if (itemEvent.ColUID.Equals("DocNum"))
            {
                dynamic DocEntry = grid.DataTable.GetValue("DocEntry", rowIndex);
                string docEntry = ConvertDynamicToString(DocEntry);
                FormOpener.OpenDocumentForm("DORBEFEN_6", docEntry, API.Core.ObjectTypes.ManufacturingOrder);
                SetBubbleEvent(false);
            }

            if (itemEvent.ColUID.Equals("U_ItemCode"))
            {
                var ItemCode = grid.DataTable.GetValue("U_ItemCode", rowIndex);
                // Activating menu 3073 opens a form that becomes the active form. That form is put
                // into find mode, the item code is typed into item "5" and item "1" is clicked to
                // run the search. The form stays frozen while this happens.
                ConnectionHolder.Application.Menus.Item("3073").Activate();
                var itemForm = ConnectionHolder.Application.Forms.ActiveForm;
                itemForm.Freeze(true);
                itemForm.Mode = BoFormMode.fm_FIND_MODE;
                var editText = itemForm.Items.Item("5").Specific as EditText;
                editText.Value = ItemCode;
                itemForm.Items.Item("1").Click();
                itemForm.Freeze(false);
                SetBubbleEvent(false);
            }

            if (itemEvent.ColUID.Equals("U_BOMCode"))
            {
                var bomCode = grid.DataTable.GetValue("U_BOMCode", rowIndex);
                FormOpener.OpenMasterDataForm("DORBEFEN_2", bomCode, true);
                SetBubbleEvent(false);
            }

            if (itemEvent.ColUID.Equals("U_RtgCode"))
            {
                var RtgCode = grid.DataTable.GetValue("U_RtgCode", rowIndex);
                FormOpener.OpenMasterDataForm("DORBEFEN_13", RtgCode, true);
                SetBubbleEvent(false);
            }

            if (itemEvent.ColUID.Equals("U_Revision"))
            {
                // Resolves the BOM code from the row's item code and revision, then opens the same
                // BOM form that the U_BOMCode link opens.
                var ItemCode = grid.DataTable.GetValue("U_ItemCode", rowIndex);
                var revision = grid.DataTable.GetValue("U_Revision", rowIndex);
                var bomCode = Technology.GetBomCode("", ItemCode, revision);
                FormOpener.OpenMasterDataForm("DORBEFEN_2", bomCode, true);
                SetBubbleEvent(false);
            }
        }

        private string ConvertDynamicToString(dynamic dynamic)
        {
            // The value must unbox as an int; any other runtime type throws here.
            return ((int)dynamic).ToString();
        }

        private void SetCellEditable(int rowNum, int columnNum, bool isEditable, CommonSetting commonSettings)
        {
            commonSettings.SetCellEditable(rowNum, columnNum, isEditable);
        }

        private bool GetEditableStateForCell(int rowNum, int colNum, CommonSetting commonSettings)
        {
            return commonSettings.GetCellEditable(rowNum, colNum);
        }

        private CommonSetting GetGridCommonSettings(Form form, string gridUid)
        {
            return (form.Items.Item(gridUid).Specific as Grid).CommonSetting;
        }

        /// <summary>
        /// Each translated message is a format string whose first placeholder takes one count. The
        /// three results are joined without separators and shown as a long warning.
        /// </summary>
        private void ShowSummaryInformation(int closedNum, int finishedNum, int closedAndFinished)
        {
            string closedString = Translation.GetTranslatedMessage("DORBEFEN_MOR_CLOSED");
            string finishedString = Translation.GetTranslatedMessage("DORBEFEN_MOR_FINISHED");
            string closedAndFinishedString = Translation.GetTranslatedMessage("DORBEFEN_MOR_CLOSED_AND_FINISHED");
            string message = string.Format(closedString, closedNum);
            finishedString = string.Format(finishedString, finishedNum);
            closedAndFinishedString = string.Format(closedAndFinishedString, closedAndFinished);
            string messageLong = string.Concat(message, finishedString, closedAndFinishedString);
            ConnectionHolder.Application.StatusBar.SetText(messageLong, BoMessageTime.bmt_Long, BoStatusBarMessageType.smt_Warning);
        }

        private void GetConcreteManufacturingOrder(IManufacturingOrder udo, DataTable dt, int i)
        {
            // Reads the DocEntry column of data row i, despite the helper's name, and loads the
            // order by that key.
            string morDocEntry = GetManufacturingOrderDocNum(dt, i);
            GetConcreteManufacturingOrderHelper(udo, morDocEntry);
        }

        private static void GetConcreteManufacturingOrderHelper(IManufacturingOrder udo, string morDocEntry)
        {
            udo.GetByKey(morDocEntry);
        }

        private void FastChechAll(DataTable dt, string columnUID, string value)
        {
            // Round-trips the data-only XML: every ColumnUid element naming the column has its
            // sibling Value set, and the whole table is reloaded once. This writes every row
            // without checking whether its cell is editable.
            var doc = XDocument.Parse(dt.SerializeAsXML(BoDataTableXmlSelect.dxs_DataOnly));
            foreach (var el in doc.Descendants().Where(p => p.Name == "ColumnUid" && p.Value == columnUID))
                el.Parent.SetElementValue("Value", value);
            var xml = doc.ToString();
            dt.LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, xml);
        }

        private void FillColumnRows(string columnUid, string value)
        {
            // Works on whichever form is active, so it relies on the header click having come from
            // that form.
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            // Freezing suppresses redraw during the reload, and the finally block unfreezes even
            // if the XML round trip throws.
            form.Freeze(true);
            try
            {
                var grid = form.Items.Item("morOrdrs").Specific as Grid;
                var rowNum = grid.Rows.Count;
                var dt = grid.DataTable;
                FastChechAll(dt, columnUid, value);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Per-cell alternative to FastChechAll: a cell is written only if CommonSetting reports it
        /// editable. Rows are passed to CommonSetting as rowIndex+1, one-based, and columns come
        /// from the UID map.
        /// </summary>
        private void FillColumnRowspol(string columnUid, string value)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            form.Freeze(true);
            Grid grid = form.Items.Item("morOrdrs").Specific as Grid;
            var column = grid.DataTable.Columns.Item(columnUid);
            var dataCells = column.Cells;
            int numOfCells = dataCells.Count;
            for (int i = 0; i < numOfCells; i++)
            {
                int rowIndex = grid.GetDataTableRowIndex(i);
                if (IsCellEditable(grid, rowIndex + 1, columnUidcolumnNumberDictionary[columnUid]))
                {
                    if (columnUid.Equals("Close"))
                    {
                        if (value.Equals("n", StringComparison.OrdinalIgnoreCase))
                        {
                            // Setting "n" drops the row's entry, and setting "y" adds it only if
                            // it is absent, so a row keeps its first tuple. Values other than y or
                            // n still get written to the cell but leave the dictionary unchanged.
                            itemsToProcess.Remove(i);
                        }
                        else if (value.Equals("y", StringComparison.OrdinalIgnoreCase))
                        {
                            if (!itemsToProcess.ContainsKey(i))
                            {
                                itemsToProcess.Add(i, Tuple.Create(1, 0));
                            }
                        }
                    }
                    else if (columnUid.Equals("Finish"))
                    {
                        if (value.Equals("n", StringComparison.OrdinalIgnoreCase))
                        {
                            itemsToProcess.Remove(i);
                        }
                        else if (value.Equals("y", StringComparison.OrdinalIgnoreCase))
                        {
                            if (!itemsToProcess.ContainsKey(i))
                            {
                                itemsToProcess.Add(i, Tuple.Create(0, 1));
                            }
                        }
                    }

                    dataCells.Item(i).Value = value;
                }
            }

            // Entries gathered in the loop do not outlive this call.
            itemsToProcess.Clear();
            form.Freeze(false);
        }


        private bool IsCellEditable(Grid grid, int rowNumber, int columnNumber)
        {
            return grid.CommonSetting.GetCellEditable(rowNumber, columnNumber);
        }

        private bool IsFieldSetOn(DataCells dataCells, int i)
        {
            dynamic dynamicIsFieldOn = dataCells.Item(i).Value;
            // Only the exact, case-sensitive value "Y" counts as on.
            if (dynamicIsFieldOn.Equals("Y"))
                return true;
            return false;
        }

        private string GetManufacturingOrderDocNum(DataTable dt, int i)
        {
            var column = dt.Columns.Item("DocEntry");
            var dataCells = column.Cells;
            // The cell value is converted to text, so the key is returned as a string.
            dynamic DocEntry = dataCells.Item(i).Value.ToString();
            return DocEntry;
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Drops any pending row entries so nothing carries over to the next form this handler
            // serves.
            itemsToProcess.Clear();
        }

        /// <summary>
        /// This handler only acts on events from forms of type DORBEFEN_MORSS.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent) => itemEvent.FormTypeEx.Equals("DORBEFEN_MORSS");
    }
}
