/*
 * Drives a grid form that lists manufacturing orders: the user ticks rows in the "Close" column,
 * and the buttons send the ticked orders either to a Gantt chart form or to a scheduling-board
 * form. Every button path first walks the grid's displayed rows, maps each one to its DataTable
 * row and keeps the DocEntry of ticked rows with a non-zero DocEntry. For the scheduling board,
 * the orders are loaded one by one or in bulk, depending on the data-layer state, and wrapped in
 * MultiScheduleParameters. They are then copied into a ScheduleResults, which is handed to the
 * results form through its static properties before that form is dispatched. Link clicks in the
 * grid open the matching order, item, BOM, routing or bill of materials instead of the default
 * link action. Instance state (the select-all toggle and the itemsToProcess map) lives on this
 * handler between events.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Helpers;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.ProgressBars;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Scheduling;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Scheduling.Application;
using CylaLia.ProcessForce.Tools.Schedule;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using PostSharp.Patterns.Diagnostics;
using MORScheduleResults = CylaLia.ProcessForce.UI.Forms.Custom.MORScheduleResults;
namespace CylaLia.ProcessForce.UI.Events.Custom.MORSelector
{
    [EnableEvent("DORBEFEN_MORSS")]
    [SuppressMessage("ReSharper", "AssignNullToNotNullAttribute")]
    public partial class MORSelectorEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Sets the handler's per-instance defaults. The first header click on "Close" selects all
        /// rows, because selectAll starts true.
        /// </summary>
        public MORSelectorEventHandler()
        {
            // Keyed by grid row index; each value is a pair of flags, (1,0) for a Close mark or
            // (0,1) for a Finish mark.
            this.itemsToProcess = new Dictionary<int, Tuple<int, int>>();
            this.gridSortType = BoGridSortType.gst_Ascending;
            this.selectAll = true;
            // Maps a column UID to the column number passed to CommonSetting.GetCellEditable. Any
            // other column UID would throw on lookup in FillColumnRowspol.
            this.columnUidcolumnNumberDictionary = new Dictionary<string, int>
            {
                { "Close", 1 },
                { "Finish", 2 }
            };
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Button "12" opens the scheduling board synchronously on the UI thread with the
            // ticked orders.
            if (itemEvent.ItemUID.Equals("12"))
            {
                SAPbouiCOM.Form frm = itemEvent.CurrentForm;
                SAPbouiCOM.Grid grid = frm.Items.Item("morOrdrs").Specific as SAPbouiCOM.Grid;

                int totalRowsCount = grid.Rows.Count;
                List<int> ListOfMors = new List<int>();
                DataTable dtt = grid.DataTable;

                for (int index = 0; index < totalRowsCount; index++)
                {
                    // Grid rows are iterated in display order, which can differ from DataTable
                    // order after sorting, so each index is translated before reading values.
                    int realRow = grid.GetDataTableRowIndex(index);
                    string flag = dtt.GetValue("Close", realRow);
                    int docEntry = dtt.GetValue("DocEntry", realRow);
                    // Rows with DocEntry 0 are skipped, so empty or placeholder rows never reach
                    // the scheduler.
                    if (flag == "Y" && docEntry!=0)
                    {
                        ListOfMors.Add(docEntry);
                    }
                }

                OpenSchedulingBoard(ListOfMors, frm);
            }
            if (itemEvent.ItemUID.Equals("back"))
            {
                SAPbouiCOM.Form actForm = itemEvent.CurrentForm;
                // The UID of the form that opened this one is kept in the "parentUid" user data
                // source; focus returns there before this form closes.
                string parentUid = actForm.DataSources.UserDataSources.Item("parentUid").ValueEx;
                try
                {
                    ConnectionHolder.Application.Forms.Item(parentUid).Select();
                }
                catch (Exception)
                {
                    // The parent form may already be closed; this form still closes.
                }
                actForm.Close();
            }

            if (itemEvent.ItemUID.Equals("cancel"))
            {
                itemEvent.CurrentForm.Close();
            }

            // Button "11" sends the ticked orders to the Gantt chart. The size check against the
            // configured limit runs before the empty check.
            if (itemEvent.ItemUID.Equals("11"))
            {
                SAPbouiCOM.Grid grid = itemEvent.CurrentForm.Items.Item("morOrdrs").Specific as SAPbouiCOM.Grid;
              

                int totalRowsCount = grid.Rows.Count;
                List<int> ListOfMors = new List<int>();
                DataTable dtt = grid.DataTable;
                for (int index = 0; index < totalRowsCount; index++)
                {
                    int realRow = grid.GetDataTableRowIndex(index);
                    dynamic close = dtt.GetValue("Close", realRow);
                    int docEntry = dtt.GetValue("DocEntry", realRow);
                    if (close == "Y" && docEntry != 0)
                    {
                        ListOfMors.Add(docEntry);
                    }
                }
                // Reads the limit from U_GanttMORLimit in @DORBEFEN_CONFIG. For example, with a
                // limit of 50 and 60 ticked rows, the user is asked to confirm.
                int maxFromConfig = QueryManager.ExecuteSimpleQuery<int>(String.Empty,"@DORBEFEN_CONFIG", "U_GanttMORLimit");
                if (ListOfMors.Count>maxFromConfig) { 
                var confirm = ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_MOR_TooManyMors"), 1, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No"));
                    // Button 2 is "No", so declining aborts without opening anything.
                    if (confirm == 2)
                        return;
                }


                if (!ListOfMors.Any())
                {
                    ConnectionHolder.Application.StatusBar.SetSystemMessage(Translation.GetTranslatedMessage("DORBEFEN_NoData"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error, "", "", "", 0);
                    return;
                }
                
                // The list is handed over through FormDataHolder under "GantChart"/"List", not as
                // a parameter. It is stored even on the browser client, where no form is opened
                // here.
                FormDataHolder.SetResource("GantChart", "List", ListOfMors);

                if (ConnectionHolder.Application.ClientType != BoClientType.ct_Browser) {
                    // The Gantt chart is only loaded on non-browser clients, and only when the
                    // data layer is enabled; otherwise an error is shown and nothing opens.
                    if (CylaLia.Core.DI.Database.DataLayer.GetLayerState("") != DataLayerState.Enabled)
                    {
                        ConnectionHolder.Application.StatusBar.SetSystemMessage(Translation.GetTranslatedMessage("DORBEFEN_DataLayerDisabled"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error, "", "", "", 0);
                        return;
                    }
                    // Records this form's UID as the chart's parent so the chart can return focus
                    // here.
                    FormDispatcher.Dispatch("GantChart").LoadForm().DataSources.UserDataSources.Item("parentUid").ValueEx = FormUID;
                }

            }

            if (itemEvent.ItemUID.Equals("morOrdrs"))
            {

                SAPbouiCOM.Form frm = itemEvent.CurrentForm;
                // Row -1 is the column header. Clicking the "Close" header toggles between ticking
                // and unticking every row.
                if (itemEvent.Row == -1)
                {
                    if (itemEvent.ColUID.Equals("Close"))
                    {
                        // Alternates on each header click: true writes "Y" and flips to false,
                        // false writes "N" and flips back to true.
                        if (this.selectAll)
                        {
                            this.selectAll = !this.selectAll;
                            FillColumnRows(itemEvent.ColUID, "Y");
                        }
                        else
                        {
                            FillColumnRows(itemEvent.ColUID, "N");
                            this.selectAll = !this.selectAll;
                        }
                        // Switching to update mode marks the form as changed after the bulk edit.
                        frm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;

                    }
                }

                // Grid clicks stop here so no later button check runs for this item.
                return;
            }
        }

        /// <summary>
        /// Choosing an entry in button-combo "11" restores the combo caption and opens the
        /// scheduling board on a background task.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "11")
            {
                SAPbouiCOM.Form frm = itemEvent.CurrentForm;
                (frm.Items.Item("11").Specific as ButtonCombo).Caption = Translation.GetTranslatedMessage("DORBEFEN_SELECT");
                
                SAPbouiCOM.Grid grid = frm.Items.Item("morOrdrs").Specific as SAPbouiCOM.Grid;


                int totalRowsCount = grid.Rows.Count;
                List<int> ListOfMors = new List<int>();
                DataTable dtt = grid.DataTable;
                for (int index = 0; index < totalRowsCount; index++)
                {
                    int realRow = grid.GetDataTableRowIndex(index);
                    string close = dtt.GetValue("Close", realRow);
                    int docEntry = dtt.GetValue("DocEntry", realRow);
                    if (close == "Y" && docEntry != 0)
                    {
                        ListOfMors.Add(docEntry);
                    }
                }
                // Runs off the UI thread, so exceptions cannot reach SAP's event loop; any failure
                // is reported as a status-bar error instead.
                Task.Run(() =>
                {
                    try
                    {
                        OpenSchedulingBoard(ListOfMors, frm);
                    }
                    catch (Exception ex)
                    {
                        ConnectionHolder.Application.StatusBar.SetSystemMessage(ex.Message, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error, "", "", "", 0);
                    }
                });
            }

        }

        /// <summary>
        /// Builds the scheduling input and opens the results form. The progress bar has Count+3
        /// steps. For 4 orders its maximum is 7 and its texts run "1/6", then "1/6".."4/6" on the
        /// slow path, then "5/6".
        /// </summary>
        private void OpenSchedulingBoard(List<int> ListOfMors, SAPbouiCOM.Form frm)
        {
            

            MultiScheduleParameters parameters = new MultiScheduleParameters(String.Empty);
            ProgressBarManager pbManager = new ProgressBarManager(ConnectionHolder.Application, "DORBEFEN_CreateSchedulingReport", ListOfMors.Count+3);
            try
            {
                pbManager.SetText($"{1}/{ListOfMors.Count+2}");
                pbManager.NextPosition();
                var i = 0;
                // Returns the updated counter; on the fast path it comes back unchanged.
                i = GatManufacturingOrder(ListOfMors, parameters, pbManager, i);
               

                    // Parents are updated before sorting, so the sort sees the final structure.
                    parameters.UpdateParents();
                parameters.SortMor();
                pbManager.NextPosition();
                pbManager.SetText($"{ListOfMors.Count + 1}/{ListOfMors.Count + 2}");

                ScheduleResults results = new ScheduleResults();
                

                    // Each order gets a fresh GUID string as its Key, so keys are unique for this
                    // board session even if the same order was loaded before.
                    foreach (var mor in parameters.InputList)
                    {
                        (mor as ManufacturingOrder).Key=System.Guid.NewGuid().ToString();
                    }
                    results.Results.AddRange(parameters.InputList);

              

                
                pbManager.NextPosition();

                // The results form takes its title, mode and data from static properties, which
                // are set here before the form is dispatched below.
                MORScheduleResults.MORScheduleResultsForm.Title = Translation.GetTranslatedMessage("DORBEFEN_SchedulingBoard");
                MORScheduleResults.MORScheduleResultsForm.Mode = Mode.SemiCreationUpdate;
                MORScheduleResults.MORScheduleResultsForm.ResultsToLoad = results;

                

            }
            finally
            {
                // The bar is always stopped and disposed. If loading throws, the exception
                // propagates after this and the results form is not dispatched.
                pbManager.Stop();
                pbManager.Dispose();

            }
            FormDispatcher.Dispatch("DORBEFEN_MORSEMRESH").LoadForm();
        }

        /// <summary>
        /// Chooses bulk loading when the data layer is enabled and per-document loading otherwise;
        /// both add the orders to parameters in place.
        /// </summary>
        private static int GatManufacturingOrder(List<int> ListOfMors, MultiScheduleParameters parameters, ProgressBarManager pbManager, int i)
        {
            if (DataLayer.GetLayerState("") == DataLayerState.Enabled)
            {
                return GetmanufacturingOrdersFast(ListOfMors, parameters, pbManager, ref i);
            }
            else {
                return GetmanufacturingOrdersSlow(ListOfMors, parameters, pbManager, ref i);
            }
        }

        /// <summary>
        /// Loads each order by its DocEntry as a separate document read and advances the bar once
        /// per order, with ++i giving texts 1..Count.
        /// </summary>
        private static int GetmanufacturingOrdersSlow(List<int> ListOfMors, MultiScheduleParameters parameters, ProgressBarManager pbManager, ref int i)
        {
            foreach (var morDocEntry in ListOfMors)
            {
                IManufacturingOrder mor = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ManufacturingOrder);
                mor.GetByKey(morDocEntry.ToString());
                parameters.Add(mor);

                pbManager.NextPosition();
                pbManager.SetText($"{++i}/{ListOfMors.Count + 2}");
            }
            return i;
        }
        /// <summary>
        /// Loads all orders in one bulk call on a separate task while this thread keeps the
        /// progress bar moving.
        /// </summary>
        private static int GetmanufacturingOrdersFast(List<int> ListOfMors, MultiScheduleParameters parameters, ProgressBarManager pbManager, ref int i)
        {
            pbManager.SetText($"Collecting Data");
            

            List<IManufacturingOrder> mors = new List<IManufacturingOrder>();
            // mors is captured and replaced inside the task. It is only read after the task has
            // completed.
            Task task = new Task(()=> {
                mors = BulkUdoConverter.GetBulkObjects<int, IManufacturingOrder>(String.Empty, ObjectTypes.ManufacturingOrder, ListOfMors);
                });
            task.Start();
            // Polls every 500 ms and advances the bar on each poll, so the number of bar steps
            // depends on how long the load takes.
            while (!task.IsCompleted) {
                pbManager.NextPosition();
                Thread.Sleep(500);
            }
            // Rethrows any exception from the bulk load on this thread instead of leaving it
            // unobserved inside the task.
            task.GetAwaiter().GetResult();

            foreach (var item in mors)
            {
                parameters.Add(item);

         
            }
            // i is not advanced here; the caller gets back the value it passed in.
            return i;
        }

        private IManufacturingOrder GetManufacturingOrderUdo()
        {
            return API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
        }

        /// <summary>
        /// Intercepts link-arrow clicks in the grid. Each handled column opens its own target and
        /// calls SetBubbleEvent(false) to suppress the default link action.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID.Equals("morOrdrs"))
                {
                    var grid = itemEvent.CurrentForm.Items.Item("morOrdrs").Specific as SAPbouiCOM.Grid;
                    // The clicked row is a display index and is mapped to the DataTable row before
                    // reading values.
                    int realRow = grid.GetDataTableRowIndex(itemEvent.Row);
                    if (itemEvent.ColUID.Equals("DocEntry"))
                    {
                        var dynamic = grid.DataTable.GetValue("DocEntry", realRow);
                        string docEntry = ConvertDynamicToString(dynamic);
                        FormOpener.OpenDocumentForm("DORBEFEN_6", docEntry, ObjectTypes.ManufacturingOrder);
                        SetBubbleEvent(false);
                    }

                    // Both DocEntry and DocNum links open the order by its DocEntry value.
                    if (itemEvent.ColUID.Equals("DocNum"))
                    {
                        var dynamic = grid.DataTable.GetValue("DocEntry", realRow);
                        string docEntry = ConvertDynamicToString(dynamic);
                        FormOpener.OpenDocumentForm("DORBEFEN_6", docEntry, ObjectTypes.ManufacturingOrder);
                        SetBubbleEvent(false);
                    }

                    // Opens the form behind menu "3073", switches it to find mode, types the item
                    // code into field "5" and presses "1" to run the search. Freezing hides the
                    // intermediate steps.
                    if (itemEvent.ColUID.Equals("U_ItemCode"))
                    {
                        var itemcode = grid.DataTable.GetValue("U_ItemCode", realRow);
                        ConnectionHolder.Application.Menus.Item("3073").Activate();
                        SAPbouiCOM.Form actForm = ConnectionHolder.Application.Forms.ActiveForm;
                        actForm.Freeze(true);
                        actForm.Mode = SAPbouiCOM.BoFormMode.fm_FIND_MODE;
                        EditText editText = actForm.Items.Item("5").Specific as EditText;
                        editText.Value = (string)itemcode;
                        actForm.Items.Item("1").Click();
                        actForm.Freeze(false);
                        SetBubbleEvent(false);
                    }

                    if (itemEvent.ColUID.Equals("U_BOMCode"))
                    {
                        var bomCode = grid.DataTable.GetValue("U_BOMCode", realRow);
                        FormOpener.OpenMasterDataForm("DORBEFEN_2", bomCode, true);
                        SetBubbleEvent(false);
                    }

                    if (itemEvent.ColUID.Equals("U_RtgCode"))
                    {
                        var rtgCode = grid.DataTable.GetValue("U_RtgCode", realRow);
                        FormOpener.OpenMasterDataForm("DORBEFEN_13", rtgCode, true);
                        SetBubbleEvent(false);
                    }

                    // Opens the bill of materials for the row's item code together with its
                    // revision.
                    if (itemEvent.ColUID.Equals("U_Revision"))
                    {
                        var itemCode = grid.DataTable.GetValue("U_ItemCode", realRow);
                        var revision = grid.DataTable.GetValue("U_Revision", realRow);
                        Technology.GetBomCode(string.Empty, itemCode, revision);
                        FormOpener.OpenBillOfMaterials(itemCode, revision);
                        SetBubbleEvent(false);
                    }
                }
            }
            catch(Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// The value must convert to int. For example, DocEntry 125 becomes "125".
        /// </summary>
        private string ConvertDynamicToString(dynamic dynamic)
        {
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

        private CommonSetting GetGridCommonSettings(SAPbouiCOM.Form form, string gridUid)
        {
            return (form.Items.Item(gridUid).Specific as SAPbouiCOM.Grid).CommonSetting;
        }

        /// <summary>
        /// Fills each translated template with its count through string.Format and joins the three
        /// without a separator into one long-lived warning.
        /// </summary>
        private void ShowSummaryInformation(int closedNum, int finishedNum, int closedAndFinished)
        {
            string closedMorNum = Translation.GetTranslatedMessage("DORBEFEN_MOR_CLOSED");
            string finishedMorNum = Translation.GetTranslatedMessage("DORBEFEN_MOR_FINISHED");
            string closedAndFinishedMorNum = Translation.GetTranslatedMessage("DORBEFEN_MOR_CLOSED_AND_FINISHED");
            closedMorNum = string.Format(closedMorNum, closedNum);
            finishedMorNum = string.Format(finishedMorNum, finishedNum);
            closedAndFinishedMorNum = string.Format(closedAndFinishedMorNum, closedAndFinished);
            string messageToShow = string.Concat(closedMorNum, finishedMorNum, closedAndFinishedMorNum);
            ConnectionHolder.Application.StatusBar.SetText(messageToShow, BoMessageTime.bmt_Long, BoStatusBarMessageType.smt_Warning);
        }

        /// <summary>
        /// Loads the order whose DocEntry sits in DataTable row i into the given UDO.
        /// </summary>
        private void GetConcreteManufacturingOrder(IManufacturingOrder udo, SAPbouiCOM.DataTable dt, int i)
        {
            string morDocEntry = GetManufacturingOrderDocNum(dt, i);
            GetConcreteManufacturingOrderHelper(udo, morDocEntry);
        }

        private static void GetConcreteManufacturingOrderHelper(IManufacturingOrder udo, string morDocEntry)
        {
            udo.GetByKey(morDocEntry);
        }

        /// <summary>
        /// Sets a whole column in one pass by editing the DataTable's data-only XML. It finds every
        /// ColumnUid element equal to columnUID and overwrites the Value beside it, then reloads.
        /// Unlike FillColumnRowspol, it does not check cell editability.
        /// </summary>
        private void FastChechAll(SAPbouiCOM.DataTable dt, string columnUID, string value)
        {
            XDocument doc = XDocument.Parse(dt.SerializeAsXML(BoDataTableXmlSelect.dxs_DataOnly));
            var elements = doc.Descendants().Where(p => p.Name == "ColumnUid" && p.Value==columnUID);

            foreach (var item in elements)
            {
                item.Parent.SetElementValue("Value", value);
            }
            string readyXml =doc.ToString();
            dt.LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, readyXml);
        }


        /// <summary>
        /// Works on the active form and does nothing unless that form is of type DORBEFEN_MORSS.
        /// </summary>
        private void FillColumnRows(string columnUid, string value)
        {
            SAPbouiCOM.Form frm = ConnectionHolder.Application.Forms.ActiveForm;
            frm.Freeze(true);
            try
            {
              
                if (frm.TypeEx != "DORBEFEN_MORSS")
                    return;

                SAPbouiCOM.Grid grid = frm.Items.Item("morOrdrs").Specific as SAPbouiCOM.Grid;
                int totalRowsCount = grid.Rows.Count;
                SAPbouiCOM.DataTable dt = grid.DataTable;
                FastChechAll(dt, columnUid, value);
            }
            finally
            {
                // Runs on every exit path, including the early return, so the form is never left
                // frozen.
                frm.Freeze(false);
            }

        }

        /// <summary>
        /// Sets a column cell by cell, skipping cells that are not editable, and tracks the choice
        /// in itemsToProcess before clearing that map at the end.
        /// </summary>
        private void FillColumnRowspol(string columnUid, string value)
        {
            SAPbouiCOM.Form frm = ConnectionHolder.Application.Forms.ActiveForm;
            frm.Freeze(true);

            SAPbouiCOM.Grid grid = frm.Items.Item("morOrdrs").Specific as SAPbouiCOM.Grid;

            SAPbouiCOM.DataCells dataCells = grid.DataTable.Columns.Item(columnUid).Cells;
            int dataCellCount = dataCells.Count;

            for (int i = 0; i < dataCellCount; i++)
            {
                int realRow = grid.GetDataTableRowIndex(i);

                // Editability is checked with a 1-based row from realRow and the column number
                // from columnUidcolumnNumberDictionary.
                if (this.IsCellEditable(grid, realRow + 1, columnUidcolumnNumberDictionary[columnUid]))
                {
                    if (columnUid.Equals("Close"))
                    {
                        // Values compare case-insensitively. "N" removes the row's entry; "Y" adds
                        // one only if none exists, so a repeated "Y" keeps the first flag pair.
                        if (value.Equals("n", StringComparison.OrdinalIgnoreCase))
                        {
                            this.itemsToProcess.Remove(i);
                        }
                        else if (value.Equals("y", StringComparison.OrdinalIgnoreCase) && !this.itemsToProcess.ContainsKey(i))
                        {
                            this.itemsToProcess.Add(i, Tuple.Create(1, 0));
                        }
                    }
                    else if (columnUid.Equals("Finish"))
                    {
                        if (value.Equals("n", StringComparison.OrdinalIgnoreCase))
                        {
                            this.itemsToProcess.Remove(i);
                        }
                        else if (value.Equals("y", StringComparison.OrdinalIgnoreCase) && !this.itemsToProcess.ContainsKey(i))
                        {
                            this.itemsToProcess.Add(i, Tuple.Create(0, 1));
                        }
                    }

                    dataCells.Item(i).Value = value;
                }
            }

            this.itemsToProcess.Clear();
            frm.Freeze(false);
        }

        /// <summary>
        /// rowNumber is passed straight to CommonSetting; the caller supplies it already adjusted.
        /// </summary>
        private bool IsCellEditable(SAPbouiCOM.Grid grid, int rowNumber, int columnNumber)
        {
            return grid.CommonSetting.GetCellEditable(rowNumber, columnNumber);
        }

        /// <summary>
        /// True only when the cell value equals "Y" exactly; "y" or an empty value gives false.
        /// </summary>
        private bool IsFieldSetOn(SAPbouiCOM.DataCells dataCells, int i)
        {
            dynamic field = dataCells.Item(i).Value;
            if (field.Equals("Y"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the DocEntry cell of DataTable row i as a string, for use as a GetByKey key.
        /// </summary>
        private string GetManufacturingOrderDocNum(SAPbouiCOM.DataTable dt, int i)
        {
            SAPbouiCOM.DataCells dataCells = dt.Columns.Item("DocEntry").Cells;
            return dataCells.Item(i).Value.ToString();
        }

        /// <summary>
        /// Empties itemsToProcess so row-index entries do not carry over to a later form served by
        /// this handler.
        /// </summary>
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            this.itemsToProcess.Clear();
        }

        /// <summary>
        /// Limits this handler to forms of type DORBEFEN_MORSS.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx.Equals("DORBEFEN_MORSS");
        }
    }
}
