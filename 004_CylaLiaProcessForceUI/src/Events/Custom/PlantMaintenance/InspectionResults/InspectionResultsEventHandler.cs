/*
 * Drives the inspection results form in the SAP Business One UI API. The form lets the user filter
 * checklist results and edit them in the InspResMtx matrix, which is bound to the InspResDt data
 * table. Filters are the maintainable item, ranges of aspects, point types and aspect points,
 * combos, dates and a show-entries checkbox; each change ends in a call to
 * InspectionResultsTools.LoadInspectionResults. Edits to a row (value, confidence rating, finding,
 * completed flag) go through InspectionResultsTools.SetModifiedRow, and pressing Save in update
 * mode writes the rows flagged Update back into their maintenance orders. The range and finding
 * pickers use a custom data selector form instead of the standard choose-from-list, so
 * OnChooseFromListBefore must store DataSelectorType (and, for findings, DataSelectorRowNumber)
 * before OnDataSelectionAfter reads them back. Every COM object taken from the form is passed to
 * Memory.ReleaseComObject in a finally block, so each exit path hands it over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrder;
using CylaLia.Core.UI.Attributes;
using System.Text;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.InspectionResults
{
    /// <summary>
    /// The form type in this attribute is the same string that HandleEvent and OnDataSelectionAfter
    /// compare against; changing one without the others stops the handler from acting on the form.
    /// </summary>
    [EnableEvent("DORBEFEN_InspResults")]
    class InspectionResultsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// ColumnsToValidate holds the matrix column IDs whose validate-after event marks a row as
        /// modified. Only the Value column is listed, so edits in other columns do not reach
        /// SetModifiedRow through OnValidateAfter.
        /// </summary>
        public InspectionResultsEventHandler(): base()
        {
            ColumnsToValidate = new List<string>();
            ColumnsToValidate.Add("Value");
        }
        /// <summary>
        /// Runs after a standard choose-from-list closes. In find mode, or when nothing was
        /// selected, it does nothing. For the maintainable item picker it stores the chosen code
        /// and description and clears every other filter, then reloads the results. For any other
        /// picker that returns at least one row it only reloads.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            var cfl_event = itemEvent.CFL_Event;
            var dt = cfl_event.SelectedObjects;
            try
            {
                // SelectedObjects can be null, for example when the list is closed without a
                // choice. That case, like find mode, skips straight to the outer finally.
                if (form.Mode != BoFormMode.fm_FIND_MODE && dt != null)
                {
                    DataRows rows = dt.Rows;
                    try
                    {
                        // A data table with zero rows also means nothing was chosen, so no freeze,
                        // filter change or reload happens.
                        if (rows.Count > 0)
                        {

                            try
                            {
                                // Freeze stops repainting while a dozen data sources change and
                                // the grid reloads. The matching Freeze(false) in the finally runs
                                // on the early return as well.
                                form.Freeze(true);
                                if (cfl_event.ChooseFromListUID == "CFL_MICodes")
                                {
                                    // Only the first selected row (index 0) is read. If the list
                                    // allows several picks, the others are ignored.
                                    string maintItemCode = (dt.GetValue("Code", 0)).ToString();
                                    if (String.IsNullOrEmpty((maintItemCode)))
                                    {
                                        // An empty code leaves the filters untouched and skips the
                                        // reload. The enclosing finally blocks still unfreeze the
                                        // form and release the event objects.
                                        return;
                                    }

                                    // U_Description is a column of the maintainable item table
                                    // that the list returns, and it becomes the read-only name
                                    // shown next to the code.
                                    string maintItemName = (dt.GetValue("U_Description", 0)).ToString();

                                    var dataSources = form.DataSources;
                                    var uds = dataSources.UserDataSources;

                                    // These keys must match the user data sources defined on the
                                    // form; a key that does not exist makes Item throw before any
                                    // value is written.
                                    var maintItemCodeUserDS = uds.Item("MiCode");
                                    var maintItemNameUserDS = uds.Item("MiName");
                                    var checkpTypeUserDS = uds.Item("CheckpType");
                                    var confRatingUserDS = uds.Item("ConfRating");
                                    var statusUserDS = uds.Item("Status");
                                    var aspectFromUserDS = uds.Item("AspctFr");
                                    var aspectToUserDS = uds.Item("AspctTo");
                                    var pointTypeFromUserDS = uds.Item("PntTypeFr");
                                    var pointTypeToUserDS = uds.Item("PntTypeTo");
                                    var aspectPointFromUserDS = uds.Item("AspPntFr");
                                    var aspectPointToUserDS = uds.Item("AspPntTo");
                                    var showEntryRowsUserDS = uds.Item("ShowEnt");

                                    try
                                    {
                                        maintItemCodeUserDS.ValueEx = maintItemCode;
                                        maintItemNameUserDS.ValueEx = maintItemName;
                                        // The other filters are reset because aspects, point types
                                        // and aspect points belong to the previously chosen item
                                        // and would be invalid for the new one. The checkpoint
                                        // type, confidence rating, status and show-entries filters
                                        // are cleared along with them, so a new item always starts
                                        // from an unfiltered view.
                                        checkpTypeUserDS.ValueEx = "";
                                        confRatingUserDS.ValueEx = "";
                                        statusUserDS.ValueEx = "";
                                        aspectFromUserDS.ValueEx = "";
                                        aspectToUserDS.ValueEx = "";
                                        pointTypeFromUserDS.ValueEx = "";
                                        pointTypeToUserDS.ValueEx = "";
                                        aspectPointFromUserDS.ValueEx = "";
                                        aspectPointToUserDS.ValueEx = "";
                                        showEntryRowsUserDS.ValueEx = "";
                                    }
                                    finally
                                    {
                                        // The objects are passed in reverse order of acquisition,
                                        // so each data source item is handed over before the
                                        // collections it came from.
                                        Memory.ReleaseComObject(new object[] { showEntryRowsUserDS, aspectPointToUserDS, aspectPointFromUserDS, pointTypeToUserDS, pointTypeFromUserDS, aspectToUserDS, aspectFromUserDS, statusUserDS, confRatingUserDS, checkpTypeUserDS, maintItemNameUserDS, maintItemCodeUserDS, uds, dataSources });
                                    }
                                }
                                // This line is reached for every picker that returned rows, not
                                // only the maintainable item one, so any standard list on this
                                // form triggers a reload.
                                InspectionResultsTools.LoadInspectionResults(form);
                                return;
                            }
                            finally
                            {
                                form.Freeze(false);
                            }
                        }
                    }
                    finally
                    {
                        // The Rows collection is handed over here, inside the check for a
                        // selection, because it was only taken when dt was non-null.
                        Memory.ReleaseComObject(rows);
                    }
                }
            }
            finally
            {
                // The selected-objects table, the event and the form are handed over last,
                // whatever path the method took.
                Memory.ReleaseComObject(dt);
                Memory.ReleaseComObject(cfl_event);
                Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Receives the rows chosen in the custom data selector that OnChooseFromListBefore opened.
        /// It acts only while DataSelectorHolder.FormUid is set and the target form is the
        /// inspection results form. The case is picked from DataSelectorType: each range case
        /// writes one value into a filter and asks for a reload, and the findings case writes into
        /// one matrix row instead. The finally disposes the selector on every path, including an
        /// empty selection or an error.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            if (!String.IsNullOrEmpty(DataSelectorHolder.FormUid))
            {
                // The form is looked up by its UID twice, once here for the type check and once
                // below for use. Only the second reference is released in the finally.
                if (ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_InspResults")
                {
                        var form = ConnectionHolder.Application.Forms.Item(FormUid);
                        try
                        {
                            form.Freeze(true);
                            // SortedList keeps its keys in order, so data.Keys[0] is the lowest
                            // key and only that first returned row is used. Each value is a
                            // dictionary from column name to cell value. An empty result skips the
                            // switch but still reaches the finally.
                            if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                            {
                                bool goToLoadResults = false;
                                switch (DataSelectorType)
                                {
                                    case "CFL_AspectPointsFrom":
                                        {
                                            if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                                            {
                                                var dataSources = form.DataSources;
                                                var uds = dataSources.UserDataSources;
                                                var aspectPointFromUserDS = uds.Item("AspPntFr");
                                                try
                                                {
                                                    // The cast needs the returned cell to be a string.
                                                    // Another type throws InvalidCastException, which
                                                    // the catch below reports.
                                                    aspectPointFromUserDS.ValueEx = (string)data[data.Keys[0]]["U_AspectPointId"];
                                                }
                                                finally
                                                {
                                                    Memory.ReleaseComObject(new object[] { aspectPointFromUserDS, uds, dataSources });
                                                }
                                                // The reload is deferred through this flag so that
                                                // every case that changes a filter shares the single
                                                // call after the switch.
                                                goToLoadResults = true;
                                            }
                                            break;
                                        }
                                    // This is the upper bound of the aspect point range, taken
                                    // from the same U_AspectPointId column as the lower bound but
                                    // stored in AspPntTo.
                                    case "CFL_AspectPointsTo":
                                        {
                                            if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                                            {
                                                var dataSources = form.DataSources;
                                                var uds = dataSources.UserDataSources;
                                                var aspectPointToUserDS = uds.Item("AspPntTo");
                                                try
                                                {
                                                    aspectPointToUserDS.ValueEx = (string)data[data.Keys[0]]["U_AspectPointId"];
                                                }
                                                finally
                                                {
                                                    Memory.ReleaseComObject(new object[] { aspectPointToUserDS, uds, dataSources });
                                                }
                                                goToLoadResults = true;
                                            }
                                            break;
                                        }
                                    // Point type bounds come from the U_PointType column of the
                                    // point types query, which OnChooseFromListBefore set as the
                                    // selector's data.
                                    case "CFL_PointTypesFrom":
                                        {
                                            if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                                            {
                                                var dataSources = form.DataSources;
                                                var uds = dataSources.UserDataSources;
                                                var pointTypeFromUserDS = uds.Item("PntTypeFr");
                                                try
                                                {
                                                    pointTypeFromUserDS.ValueEx = (string)data[data.Keys[0]]["U_PointType"];
                                                }
                                                finally
                                                {
                                                    Memory.ReleaseComObject(new object[] { pointTypeFromUserDS, uds, dataSources });
                                                }
                                                goToLoadResults = true;
                                            }
                                            break;
                                        }
                                    // This is the upper bound of the point type range, written to
                                    // PntTypeTo.
                                    case "CFL_PointTypesTo":
                                        {
                                            if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                                            {
                                                var dataSources = form.DataSources;
                                                var uds = dataSources.UserDataSources;
                                                var pointTypeToUserDS = uds.Item("PntTypeTo");
                                                try
                                                {
                                                    pointTypeToUserDS.ValueEx = (string)data[data.Keys[0]]["U_PointType"];
                                                }
                                                finally
                                                {
                                                    Memory.ReleaseComObject(new object[] { pointTypeToUserDS, uds, dataSources });
                                                }
                                                goToLoadResults = true;
                                            }
                                            break;
                                        }
                                    // Aspect bounds read the U_Aspect column, the first of the
                                    // many columns the aspects selector shows.
                                    case "CFL_AspectsFrom":
                                        {
                                            if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                                            {
                                                var dataSources = form.DataSources;
                                                var uds = dataSources.UserDataSources;
                                                var aspectFromUserDS = uds.Item("AspctFr");
                                                try
                                                {
                                                    aspectFromUserDS.ValueEx = (string)data[data.Keys[0]]["U_Aspect"];
                                                }
                                                finally
                                                {
                                                    Memory.ReleaseComObject(new object[] { aspectFromUserDS, uds, dataSources });
                                                }
                                                goToLoadResults = true;
                                            }
                                            break;
                                        }
                                    // This is the upper bound of the aspect range, written to
                                    // AspctTo.
                                    case "CFL_AspectsTo":
                                        {
                                            if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                                            {
                                                var dataSources = form.DataSources;
                                                var uds = dataSources.UserDataSources;
                                                var aspectToUserDS = uds.Item("AspctTo");
                                                try
                                                {
                                                    aspectToUserDS.ValueEx = (string)data[data.Keys[0]]["U_Aspect"];
                                                }
                                                finally
                                                {
                                                    Memory.ReleaseComObject(new object[] { aspectToUserDS, uds, dataSources });
                                                }
                                                goToLoadResults = true;
                                            }
                                            break;
                                        }
                                    // DataSelectorRowNumber is the 1-based matrix row captured
                                    // when the finding picker was opened, and the data table is
                                    // zero-based. For example, a pick from matrix row 3 writes to
                                    // table row 2.
                                    case "CFL_Findings":
                                        {
                                            if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                                            {
                                                var items = form.Items;
                                                var invResMtxItem = items.Item("InspResMtx");
                                                var invResMtx = invResMtxItem.Specific as Matrix;
                                                var dataSources = form.DataSources;
                                                var uds = dataSources.UserDataSources;
                                                var dts = dataSources.DataTables;
                                                DataTable dt = dts.Item("InspResDt");
                                                try
                                                {
                                                    form.Freeze(true);
                                                    // The matrix is flushed first so that edits typed
                                                    // into other cells are copied into the table.
                                                    // Without this, LoadFromDataSourceEx below would
                                                    // repaint the grid from stale table contents and
                                                    // drop those edits.
                                                    invResMtx.FlushToDataSource();

                                                    var findingCode = ((string)data[data.Keys[0]]["U_FindCode"]);
                                                    dt.SetValue("Finding", DataSelectorRowNumber - 1, findingCode);
                                                    // Reloading the matrix from the table makes the new
                                                    // finding visible in the grid.
                                                    invResMtx.LoadFromDataSourceEx(false);
                                                    // The row is passed 1-based, as in the other
                                                    // SetModifiedRow calls, which use itemEvent.Row
                                                    // directly.
                                                    InspectionResultsTools.SetModifiedRow(form, DataSelectorRowNumber);
                                                }
                                                finally
                                                {
                                                    form.Freeze(false);
                                                    Memory.ReleaseComObject(new object[] { dt, dts, uds, dataSources, invResMtx, invResMtxItem, items });
                                                }
                                            }
                                            break;
                                        }                                    
                                }
                                // The findings case leaves this flag false, so the edited grid is
                                // not reloaded after a finding is chosen.
                                if (goToLoadResults == true)
                                {
                                    InspectionResultsTools.LoadInspectionResults(form);
                                }
                            }                            
                        }
                        catch (Exception ex)
                        {
                            // Any error from the cases is registered and shown through the
                            // exception handler rather than rethrown, and the finally still cleans
                            // up.
                            CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                        }
                        finally
                        {
                            form.Freeze(false);
                            // The selector form state and its holder are disposed on success,
                            // failure and empty selection alike, so the next picker opening starts
                            // from fresh settings.
                            CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.Dispose();
                            DataSelectorHolder.Dispose();
                            Memory.ReleaseComObject(form);
                        }                    
                }
            }
        }
        /// <summary>
        /// Handles presses before the form's own processing. The link button next to the
        /// maintainable item opens its master data when a code is set. The Save button (item "1")
        /// in update mode writes the edited checkpoints to their maintenance orders, reloads the
        /// grid and cancels the standard save. In other modes Save proceeds normally.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                switch (itemEvent.ItemUID)
                {
                    //Maintainable Item Details
                    case "MiCodeLnk":
                        {
                            var dataSources = form.DataSources;
                            var uds = dataSources.UserDataSources;
                            var maintItemCode = uds.Item("MiCode");
                            try
                            {
                                // With an empty code the press does nothing here, and the standard
                                // link behaviour is not cancelled.
                                if (!String.IsNullOrEmpty(maintItemCode.ValueEx))
                                {
                                    CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", maintItemCode.ValueEx, CylaLia.ProcessForce.API.Core.ObjectTypes.MaintainableItem, false);
                                }
                            }
                            finally
                            {
                                Memory.ReleaseComObject(new object[] { maintItemCode, uds, dataSources });
                            }
                            break;
                        }
                    //Save Button Before
                    case "1":
                        {
                            if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                            {
                                // The orders are updated first and the grid is reloaded
                                // afterwards, so the reload shows what was stored. Failures for
                                // single orders are reported inside UpdateChecpoints and do not
                                // stop the reload.
                                UpdateChecpoints(form);
                                InspectionResultsTools.LoadInspectionResults(form);
                                // Cancelling the bubble keeps the form's own save from running,
                                // because the data is persisted through the maintenance order
                                // documents instead.
                                SetBubbleEvent(false);
                            }
                            break;
                        }
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Handles presses after the form has processed them. The base handler runs first, then the
        /// select button, the filter controls and the matrix checkbox columns are dispatched by
        /// item and column ID.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnItemPressedAfter(FormUID, ref itemEvent);
            Form form = itemEvent.CurrentForm;

            try
            {
                switch (itemEvent.ItemUID)
                {
                    //Select Results Button
                    case "SelectBtn":
                        {
                            try
                            {
                                form.Freeze(true);
                                // SelectDeselectResults flushes, changes and reloads the whole
                                // grid, so it runs inside the freeze to avoid repainting each row.
                                SelectDeselectResults(form);
                                // Only OK mode is switched. The Save branch in OnItemPressedBefore
                                // acts only in update mode, so without this switch the bulk change
                                // could not be saved from an unchanged form.
                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                {
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            finally
                            {
                                form.Freeze(false);
                            }
                            break;
                        }
                    //Displaying the results
                    case "DateFrTbx":
                    // A press on either date box or on the show-entries checkbox reloads the
                    // results with the current filter values.
                    case "DateToTbx":
                    case "ShwEntCbx":
                        {
                            InspectionResultsTools.LoadInspectionResults(form);
                            break;
                        }
                    case "InspResMtx":
                        {
                            switch (itemEvent.ColUID)
                            {
                                case "Completed":
                                    {
                                        // The default rating is filled in before the row is marked
                                        // modified, so the modified row already carries that
                                        // rating.
                                        SetRowAsCompleted(form, itemEvent.Row);
                                        InspectionResultsTools.SetModifiedRow(form, itemEvent.Row);
                                        break;
                                    }
                                case "Update":
                                    {
                                        // Toggling the Update checkbox only adjusts the form mode.
                                        // Which rows are saved is decided later from the Update
                                        // column in UpdateChecpoints.
                                        InspectionResultsTools.SetFormMode(form);
                                        break;
                                    }
                            }
                            break;
                        }
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Handles the link arrows in matrix columns by opening the related form for the clicked
        /// row. The row is 1-based, so the data table is read at Row - 1. When a form is opened the
        /// default link action is cancelled; when the cell is blank it is left to run.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "InspResMtx")
                {
                    switch (itemEvent.ColUID)
                    {
                        case "Aspect":
                            {
                                var dataSources = form.DataSources;
                                var dataTables = dataSources.DataTables;
                                var dataTable = dataTables.Item("InspResDt");
                                try
                                {
                                    var aspect = dataTable.GetValue("Aspect", itemEvent.Row - 1).ToString();

                                    //open Aspect Form
                                    if (!String.IsNullOrWhiteSpace(aspect))
                                    {
                                        // The aspect form is loaded with null, so the row's aspect
                                        // value only decides whether the form opens. No key is
                                        // passed to it.
                                        CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_InsAspect").LoadForm(null);
                                        SetBubbleEvent(false);
                                    }
                                }
                                finally
                                {
                                    Memory.ReleaseComObject(dataTable);
                                    Memory.ReleaseComObject(dataTables);
                                    Memory.ReleaseComObject(dataSources);
                                }
                                break;
                            }
                        case "PntTyp":
                            {
                                var dataSources = form.DataSources;
                                var dataTables = dataSources.DataTables;
                                var dataTable = dataTables.Item("InspResDt");
                                try
                                {
                                    var pointType = dataTable.GetValue("PointType", itemEvent.Row - 1).ToString();

                                    //Open Point Types Form
                                    if (!String.IsNullOrWhiteSpace(pointType))
                                    {
                                        // As with aspects, the point type form is opened without a
                                        // key, and the cell value is used only as a blank check.
                                        CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_InsPntType").LoadForm(null);
                                        SetBubbleEvent(false);
                                    }
                                }
                                finally
                                {
                                    Memory.ReleaseComObject(dataTable);
                                    Memory.ReleaseComObject(dataTables);
                                    Memory.ReleaseComObject(dataSources);
                                }
                                break;
                            }
                        case "MoDocNum":
                            {
                                var dataSources = form.DataSources;
                                var dataTables = dataSources.DataTables;
                                var dataTable = dataTables.Item("InspResDt");
                                try
                                {
                                    // The link column shows the order number, but the hidden
                                    // MoDocEntry column is what opens the order, because
                                    // OpenDocumentForm is given a document entry.
                                    var moDocEntry = dataTable.GetValue("MoDocEntry", itemEvent.Row - 1).ToString();

                                    //Open Maintenance Order Form
                                    if (!String.IsNullOrWhiteSpace(moDocEntry) && moDocEntry != "0")
                                    {
                                        CylaLia.ProcessForce.API.UI.FormOpener.OpenDocumentForm("DORBEFEN_MainOrd", moDocEntry, CylaLia.ProcessForce.API.Core.ObjectTypes.MaintenanceOrder);
                                        SetBubbleEvent(false);
                                    }
                                }
                                finally
                                {
                                    Memory.ReleaseComObject(dataTable);
                                    Memory.ReleaseComObject(dataTables);
                                    Memory.ReleaseComObject(dataSources);
                                }
                                break;
                            }
                        case "InspDoc":
                            {
                                var dataSources = form.DataSources;
                                var dataTables = dataSources.DataTables;
                                var dataTable = dataTables.Item("InspResDt");
                                try
                                {
                                    var inspDoc = dataTable.GetValue("InspDocument", itemEvent.Row - 1).ToString();

                                    //Open Inspection Record Form
                                    if (!String.IsNullOrWhiteSpace(inspDoc))
                                    {
                                        // The inspection record is opened directly with the
                                        // InspDocument value as its key.
                                        CylaLia.ProcessForce.API.UI.FormOpener.OpenDocumentForm("DORBEFEN_InspectionRead", inspDoc, CylaLia.ProcessForce.API.Core.ObjectTypes.InspectionRecord);
                                        SetBubbleEvent(false);
                                    }
                                }
                                finally
                                {
                                    Memory.ReleaseComObject(dataTable);
                                    Memory.ReleaseComObject(dataTables);
                                    Memory.ReleaseComObject(dataSources);
                                }
                                break;
                            }
                        case "MESIPCode":
                            {
                                var dataSources = form.DataSources;
                                var dataTables = dataSources.DataTables;
                                var dataTable = dataTables.Item("InspResDt");
                                try
                                {
                                    var mesipCode = dataTable.GetValue("MESIPCode", itemEvent.Row - 1).ToString();
                                    if (!String.IsNullOrWhiteSpace(mesipCode))
                                    {
                                        // Only the code is stored in the row, so the query helper
                                        // is given the @DORBEFEN_OMIP table with the DocEntry and
                                        // Code columns and the code. Its integer result is used as
                                        // the key to open the inspection point.
                                        int mesipDocEntry = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<int>("", "@DORBEFEN_OMIP", "DocEntry", "Code", mesipCode);
                                        CylaLia.ProcessForce.API.UI.FormOpener.OpenDocumentForm("MESInspectionPoint", mesipDocEntry.ToString(), CylaLia.ProcessForce.API.Core.ObjectTypes.MESInspectionPoint);
                                        SetBubbleEvent(false);
                                    }
                                }
                                finally
                                {
                                    Memory.ReleaseComObject(dataTable);
                                    Memory.ReleaseComObject(dataTables);
                                    Memory.ReleaseComObject(dataSources);
                                }
                                break;
                            }
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Replaces the standard choose-from-list for the aspect point, point type, aspect and
        /// finding pickers with the custom data selector. Each case records DataSelectorType, sets
        /// the selector's static properties (target form UID, query text, title, column captions
        /// and visibility) and dispatches the selector form. Its answer comes back through
        /// OnDataSelectionAfter. Other list IDs, such as the maintainable item list, are not
        /// matched and open normally.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            ChooseFromListEvent cfl = itemEvent.CFL_Event;
            try
            {
                switch (cfl.ChooseFromListUID)
                {
                    case "CFL_AspectPointsFrom":
                    case "CFL_AspectPointsTo":
                        {
                            // The type is stored before the maintainable item check, so it remains
                            // set even when the selector is not opened.
                            DataSelectorType = cfl.ChooseFromListUID;
                            var dataSources = form.DataSources;
                            var uds = dataSources.UserDataSources;
                            var maintItemCode = uds.Item("MiCode");
                            try
                            {
                                // Aspect points are read per maintainable item, so without a code
                                // only a status message is shown.
                                if (String.IsNullOrWhiteSpace(maintItemCode.ValueEx))
                                {
                                    StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_FirstYouNeedToSelectMICode");
                                }
                                else
                                {
                                    DataSelectorForm.FormUid = FormUID;
                                    // The code is inserted into the query's {0} placeholder with
                                    // single quotes doubled, so a code such as AB'1 becomes AB''1
                                    // and stays one SQL string literal.
                                    DataSelectorForm.DataTable = String.Format(MaintainableItemQueries.GetCurrentMIAspectPoints, maintItemCode.ValueEx.Replace("'", "''"));
                                    DataSelectorForm.Title = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AspectPoints_DataSelectorTitle");
                                    DataSelectorForm.GridCaptions = new string[] {CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AspectPoints_DataSelector_CodeColumn"),
                                                                                CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AspectPoints_DataSelector_DescriptionColumn")};
                                    // Two visibility flags match the two captions, so both
                                    // selector columns are shown.
                                    DataSelectorForm.GridVisibles = new bool[] {true,
                                                                                true};
                                    CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DataSelector").LoadForm(null);
                                }
                            }
                            finally
                            {
                                Memory.ReleaseComObject(new object[] { maintItemCode, uds, dataSources });
                                // The bubble is cancelled in the finally, so the standard list
                                // stays closed whether or not a code was set and even if the
                                // selector setup throws.
                                SetBubbleEvent(false);
                            }
                            break;
                        }
                    case "CFL_PointTypesFrom":
                    case "CFL_PointTypesTo":
                        {
                            DataSelectorType = cfl.ChooseFromListUID;
                            var dataSources = form.DataSources;
                            var uds = dataSources.UserDataSources;
                            var maintItemCode = uds.Item("MiCode");
                            try
                            {
                                if (String.IsNullOrWhiteSpace(maintItemCode.ValueEx))
                                {
                                    StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_FirstYouNeedToSelectMICode");
                                }
                                else
                                {
                                    DataSelectorForm.FormUid = FormUID;
                                    // The point type query is also filtered by the maintainable
                                    // item code, escaped the same way.
                                    DataSelectorForm.DataTable = String.Format(MaintainableItemQueries.GetCurrentMIPointTypes, maintItemCode.ValueEx.Replace("'", "''"));
                                    DataSelectorForm.Title = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Points_Title");
                                    DataSelectorForm.GridCaptions = new string[] {CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Points_PointTypeColumn"),
                                                                                CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Points_PointTypeDescriptionColumn")};
                                    DataSelectorForm.GridVisibles = new bool[] {true,
                                                                                true};
                                    CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DataSelector").LoadForm(null);
                                }
                            }
                            finally
                            {
                                Memory.ReleaseComObject(new object[] { maintItemCode, uds, dataSources });
                                SetBubbleEvent(false);
                            }
                            break;
                        }
                    case "CFL_AspectsFrom":
                    case "CFL_AspectsTo":
                        {
                            DataSelectorType = cfl.ChooseFromListUID;
                            var dataSources = form.DataSources;
                            var uds = dataSources.UserDataSources;
                            var maintItemCode = uds.Item("MiCode");
                            try
                            {
                                if (String.IsNullOrWhiteSpace(maintItemCode.ValueEx))
                                {
                                    StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_FirstYouNeedToSelectMICode");
                                }
                                else
                                {
                                    DataSelectorForm.FormUid = FormUID;
                                    // The aspects query feeds a wider grid with seventeen captions
                                    // covering the description, method, nominal value, unit and
                                    // the minimum and maximum limit columns. Unlike the other
                                    // cases, no GridVisibles array is set here.
                                    DataSelectorForm.DataTable = String.Format(MaintainableItemQueries.GetCurrentMIAspects, maintItemCode.ValueEx.Replace("'", "''"));
                                    DataSelectorForm.Title = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_Title");
                                    DataSelectorForm.GridCaptions = new string[] {CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_AspectColumn"),
                                                                                CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_AspectDescriptionColumn"),
                                                                                CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MethodCodeColumn"),
                                                                                CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_NominalValueColumn"),
                                                                                CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_UoMColumn"),
                                                                                CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinExtremeColumn"),
                                                                                CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinCriticalColumn"),
                                                                                CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinToleranceColumn"),
                                                                                CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinStdWOColumn"),
                                                                                CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinPrevWOColumn"),
                                                                                CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinExtremeWOColumn"),
                                                                                CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxExtremeColumn"),
                                                                                CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxCriticalColumn"),
                                                                                CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxToleranceColumn"),
                                                                                CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxStdWOColumn"),
                                                                                CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxPrevWOColumn"),
                                                                                CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxExtremeWOColumn")};

                                    CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DataSelector").LoadForm(null);
                                }
                            }
                            finally
                            {
                                Memory.ReleaseComObject(new object[] { maintItemCode, uds, dataSources });
                                SetBubbleEvent(false);
                            }
                            break;
                        }
                    case "CFL_Findings":
                        {
                            DataSelectorType = cfl.ChooseFromListUID;
                            // The 1-based matrix row of the clicked cell is stored so that
                            // OnDataSelectionAfter can write the chosen finding back to the same
                            // row.
                            DataSelectorRowNumber = itemEvent.Row;
                            var items = form.Items;
                            var invResMtxItem = items.Item("InspResMtx");
                            var invResMtx = invResMtxItem.Specific as Matrix;
                            var dataSources = form.DataSources;
                            var uds = dataSources.UserDataSources;
                            var dts = dataSources.DataTables;
                            DataTable dt = dts.Item("InspResDt");
                            String checkpoint = "";
                            try
                            {
                                form.Freeze(true);
                                // Flushing first makes the table hold the latest cell values
                                // before the checkpoint code is read. The reload that follows
                                // repaints the matrix from that table.
                                invResMtx.FlushToDataSource();
                                // As elsewhere, the table index is the matrix row minus one.
                                checkpoint = dt.GetValue("CheckPointCode", DataSelectorRowNumber - 1);
                                invResMtx.LoadFromDataSourceEx(false);
                                // SetFormMode runs after the flush and reload, so that the form
                                // mode reflects any edits just copied into the table.
                                InspectionResultsTools.SetFormMode(form);
                            }
                            finally
                            {
                                form.Freeze(false);
                                Memory.ReleaseComObject(new object[] { dt, dts, uds, dataSources, invResMtx, invResMtxItem, items });
                            }

                            // Findings are defined per checkpoint, so a row without a checkpoint
                            // code only gets a status message. In that case the event is not
                            // cancelled here.
                            if (String.IsNullOrWhiteSpace(checkpoint))
                            {
                                StatusBarTools.DisplayMessage("DORBEFEN_ContinuousPeriodsChartNoDataDuringInitializationError");
                            }
                            else
                            {
                                try
                                {
                                    DataSelectorForm.FormUid = FormUID;
                                    // The checkpoint code is escaped and inserted into the
                                    // findings query in the same way the item codes are.
                                    DataSelectorForm.DataTable = String.Format(MaintainableItemQueries.GetFindings, checkpoint.Replace("'", "''"));
                                    DataSelectorForm.Title = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Findings_Title");
                                    DataSelectorForm.GridCaptions = new string[] {CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Findings_FindingColumn"),
                                                                                CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Findings_FindingDescriptionColumn")};
                                    CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DataSelector").LoadForm(null);
                                }
                                finally
                                {
                                    // Cancelling the bubble in the finally keeps the standard list
                                    // closed even if dispatching the selector throws.
                                    SetBubbleEvent(false);
                                }
                            }
                            break;
                        }
                }
            }
            finally
            {
                Memory.ReleaseComObject(cfl);
                Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// After a combo selection, the three filter combos reload the results. A change in the
        /// matrix's confidence rating column only marks that row modified.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            try
            {
                switch (itemEvent.ItemUID)
                {
                    case "CkpTypeCmb":
                    case "ConfRatCmb":
                    case "StatusCmb":
                        {
                            InspectionResultsTools.LoadInspectionResults(form);
                            break;
                        }
                    case "InspResMtx":
                        {
                            if (itemEvent.ColUID == "ConfRating")
                            {
                                InspectionResultsTools.SetModifiedRow(form, itemEvent.Row);
                            }
                            break;
                        }
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only real changes count. Leaving a cell without editing it does not mark the row
            // modified.
            if (itemEvent.ItemChanged)
            {
                if (ColumnsToValidate.Contains(itemEvent.ColUID))
                {
                    // The form reference is taken only when the row will be marked, so ordinary
                    // validations do not touch the COM form at all.
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        InspectionResultsTools.SetModifiedRow(form, itemEvent.Row);
                    }
                    finally
                    {
                        Memory.ReleaseComObject(form);
                    }
                }
            }
        }
        /// <summary>
        /// Only events whose form type matches the inspection results form are accepted; events
        /// from every other form type are rejected by this check.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return (itemEvent.FormTypeEx == "DORBEFEN_InspResults");
        }

        #region Internal Formtools

        /// <summary>
        /// Toggles the Completed flag for the whole grid. If any row is not completed, every row
        /// becomes "Y"; if all rows already are, every row becomes "N". For example, rows Y, N, Y
        /// all become Y, while Y, Y, Y become N, N, N. An empty table leaves goToSelect false and
        /// neither loop runs.
        /// </summary>
        internal void SelectDeselectResults(Form form)
        {
            var items = form.Items;
            var invResMtxItem = items.Item("InspResMtx");
            var invResMtx = invResMtxItem.Specific as Matrix;
            var dataSources = form.DataSources;
            var dts = dataSources.DataTables;
            DataTable dt = dts.Item("InspResDt");
            var rows = dt.Rows;

            try
            {

                // The flush copies unsaved cell edits into the table before it is scanned and
                // rewritten. Otherwise the reload at the end would discard them.
                invResMtx.FlushToDataSource();
                bool goToSelect = false;
                int rowsCount = rows.Count;
                for (int i = 0; i < rowsCount; i++)
                {
                    if ((dt.GetValue("Completed", i)).ToString() != "Y")
                    {
                        goToSelect = true;
                        break;
                    }
                }
                for (int i = 0; i < rowsCount; i++)
                {
                    dt.SetValue("Completed", i, goToSelect ? "Y" : "N");
                    // The value is read back right after being set, so isCompleted equals
                    // goToSelect on every row.
                    bool isCompleted = (dt.GetValue("Completed", i)).ToString() == "Y";
                    String confidenceRating = (dt.GetValue("ConfidenceRating", i)).ToString();
                    // Rows being marked completed without a confidence rating get the Good rating
                    // through ConfidenceRatingConverter, and an existing rating is kept. Clearing
                    // rows leaves their ratings as they are.
                    if (isCompleted && String.IsNullOrWhiteSpace(confidenceRating))
                    {
                        dt.SetValue("ConfidenceRating", i, ConfidenceRatingConverter.Convert(ConfidenceRating.Good));
                    }
                }
                invResMtx.LoadFromDataSourceEx(false);
                // SetModifiedRows is given the whole form rather than a row, matching the change
                // to every row above.
                InspectionResultsTools.SetModifiedRows(form);

            }
            finally
            {
                Memory.ReleaseComObject(new object[] { rows, dt, dts, dataSources, invResMtx, invResMtxItem, items });
            }

        }
        /// <summary>
        /// Runs after the Completed checkbox in one matrix row was clicked. If the row is now
        /// completed and has no confidence rating, it defaults that rating to Good and repaints the
        /// grid.
        /// </summary>
        private void SetRowAsCompleted(Form form, int itemEventRow)
        {
            // The freeze is applied before the COM objects are taken. The finally unfreezes on
            // every path inside the try, including the early return.
            form.Freeze(true);
            var items = form.Items;
            var invResMtxItem = items.Item("InspResMtx");
            var invResMtx = invResMtxItem.Specific as Matrix;
            var dataSources = form.DataSources;
            var dts = dataSources.DataTables;
            DataTable dt = dts.Item("InspResDt");
            var rows = dt.Rows;
            try
            {
                int index = itemEventRow - 1;
                // Row 0 gives index -1, which has no data table row, so the method returns without
                // touching the table.
                if (index < 0)
                {
                    return;
                }
                invResMtx.FlushToDataSource();
                // The flush on the line above is what makes this read see the checkbox state the
                // user just clicked rather than the previous table value.
                bool isCompleted = dt.GetValue("Completed", index).ToString() == "Y";
                String confidenceRating = (dt.GetValue("ConfidenceRating", index)).ToString();
                if (isCompleted && String.IsNullOrWhiteSpace(confidenceRating))
                {
                    dt.SetValue("ConfidenceRating", index, ConfidenceRatingConverter.Convert(ConfidenceRating.Good));
                    // The matrix is reloaded only when the rating was changed. Unchecking a row,
                    // or checking one that already has a rating, leaves the grid as painted.
                    invResMtx.LoadFromDataSourceEx(false);
                }

            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(new object[] { rows, dt, dts, dataSources, invResMtx, invResMtxItem, items });
            }

        }
        /// <summary>
        /// Writes the rows flagged Update back into their maintenance orders. Matching rows are
        /// gathered through InspectionResultsTools.GetCheckpointData and grouped by order number,
        /// and each order is loaded, edited once per row and saved with a single Update call. Open
        /// order forms are then refreshed for the orders that saved. For example, rows for orders
        /// 10, 10, 12 and 0 give two updates (10 with two lines, 12 with one), and the row with
        /// order 0 is not written anywhere.
        /// </summary>
        private void UpdateChecpoints(Form form)
        {
            var items = form.Items;
            var invResMtxItem = items.Item("InspResMtx");
            var invResMtx = invResMtxItem.Specific as Matrix;
            var dataSources = form.DataSources;
            var dts = dataSources.DataTables;
            DataTable dt = dts.Item("InspResDt");
            var rows = dt.Rows;
            List<InspectionResultsTools.CheckpointData> cpData = new List<InspectionResultsTools.CheckpointData>();
            try
            {
                // The flush makes the Update flags and edited values in the grid visible in the
                // table before it is read.
                invResMtx.FlushToDataSource();
                int rowsCount = rows.Count;
                for (int i = 0; i < rowsCount; i++)
                {
                    bool isUpdate = (dt.GetValue("Update", i)).ToString() == "Y";
                    if (isUpdate)
                    {
                        cpData.Add(InspectionResultsTools.GetCheckpointData(dt, i));
                    }
                }
                List<int> updatedDocuments = new List<int>();
                // Distinct keeps an order that appears on several rows from being loaded and
                // updated more than once. The greater-than-zero filter drops rows that have no
                // order.
                foreach (int documentNumber in cpData.Where(x => x.MoDocNumber > 0).Select(x => x.MoDocNumber).Distinct())
                {
                    try
                    {
                        // A fresh document object is created for each order, so edits from one
                        // order never carry into the next.
                        IMaintenanceOrder moDocument = (IMaintenanceOrder)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.MaintenanceOrder);
                        // GetByKey returns 0 on success. Any other result skips the order without
                        // a message, and it is left out of the refresh list.
                        if (moDocument.GetByKey(documentNumber.ToString()) == 0)
                        {
                            foreach (var item in cpData.Where(x => x.MoDocNumber == documentNumber))
                            {
                                moDocument.Checklists.SetCurrentLine(item.MoCheckpointLineNumber - 1);
                                moDocument.Checklists.U_ConfidenceRating = item.ConfidenceRatingValue;
                                moDocument.Checklists.U_InspectionValue = item.Value;
                                moDocument.Checklists.U_Findings = item.Finding;
                                // The row's bool Completed is mapped to the YesNoType enumeration
                                // used by the order's checklist field.
                                moDocument.Checklists.U_Completed = item.Completed ? CylaLia.ProcessForce.API.Enumerators.YesNoType.Yes : CylaLia.ProcessForce.API.Enumerators.YesNoType.No;
                            }
                            // Only orders whose Update returns 0 are added. A failed update gets
                            // no message here and simply is not refreshed.
                            if (moDocument.Update() == 0)
                            {
                                updatedDocuments.Add(documentNumber);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception for one order is shown to the user and the remaining orders
                        // are still processed; the failed order is simply not added to the refreshed
                        // list.
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                }
        
                //Refresh open forms only outside of a transaction
                if (ConnectionHolder.ConType == ConnectionType.BOB_CONNECTION && ConnectionHolder.InTransaction("") == false)
                {
                    // Each successfully updated order is passed to FindFormAndRefresh with its
                    // DocEntry and the order table name.
                    foreach (int documentNumber in updatedDocuments)
                    {
                        CylaLia.ProcessForce.API.UI.FormOpener.FindFormAndRefresh("DORBEFEN_MainOrd", "@DORBEFEN_OMTR", "DocEntry", documentNumber.ToString(), CylaLia.ProcessForce.API.Core.ObjectTypes.MaintenanceOrder);
                    }
                }
            }
            finally
            {
                // The objects are passed in reverse order of acquisition, after all order updates
                // and refreshes have run.
                Memory.ReleaseComObject(new object[] { rows, dt, dts, dataSources, invResMtx, invResMtxItem, items });
            }

        }

        #endregion
    }
}
