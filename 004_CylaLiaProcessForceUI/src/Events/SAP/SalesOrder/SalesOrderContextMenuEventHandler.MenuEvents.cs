/*
 * Handles context menu clicks on forms of type "139", once before and once after the standard
 * handling. It works on the ORDR/RDR1 data sources, on matrix "38", and on the "asgMorDt" data
 * table, which lists manufacturing orders assigned to document lines. OnMenuClickBefore stores the
 * form UID in formUid and vets line deletion or removal of an assignment. OnMenuClickAfter finds
 * the form again by that UID and dispatches on the menu ID: it refreshes the assignment table,
 * opens the relation map, or builds manufacturing orders. The batch path collects RowData,
 * subtracts quantities already covered by existing orders, creates new orders in parallel through
 * CreateNewMors, schedules them, and passes the result to a results form through static
 * properties.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Diagnostics.DebugSession;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.Diagnostics;
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.ProgressBars;
using System.Collections.Generic;
using System.Linq;
using PostSharp.Patterns.Diagnostics;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.SAP.SalesOrder
{
    using BaseForms = Core.UI.Forms;
    using Documents = API.Documents;
    using Tools = CylaLia.ProcessForce.Tools;
    using System.Globalization;
    using System.Runtime.InteropServices;
    using System.Threading.Tasks;

    [EnableEvent("139")]
    [Log]
    partial class SalesOrderContextMenuEventHandler : Core.UI.Events.ApplicationContextMenuEvent
    {
        /// <summary>
        /// Starts with an empty formUid, so OnMenuClickAfter falls back to the active form until
        /// OnMenuClickBefore has stored a UID.
        /// </summary>
        public SalesOrderContextMenuEventHandler()
        {
            formUid = "";
            _lock = new Object();
        }

        /// <summary>
        /// Runs before the standard handling of a click. For menu "1293" it either unlinks one
        /// manufacturing order from a line (pane level 5) or decides whether a document line may be
        /// deleted (pane level 1). For menu "1287" it empties identification columns of matrix
        /// "38". Exceptions are rethrown unchanged.
        /// </summary>
        public override void OnMenuClickBefore(ref Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // Menu "5890" leaves at once, before formUid is overwritten, so the UID stored by
                // an earlier click stays in place.
                if (menuEvent.MenuUID == "5890")
                    return;

                // Saved so OnMenuClickAfter can look the same form up by UID; there, an empty or
                // unresolvable UID makes it use the active form instead.
                formUid = menuEvent.CurrentForm.UniqueID;


                if (menuEvent.MenuUID == "1293")
                {
                    // On pane level 5 the menu acts on the "asgMorDt" data table rather than on
                    // the document lines.
                    if (menuEvent.CurrentForm.PaneLevel == 5)
                    {
                        // A RowNo of -1, the value the finally block below resets it to, skips the
                        // unlinking; the event is cancelled further down in both cases.
                        if (SalesOrderContextMenuInitializer.RowNo != -1)
                        {
                            try
                            {
                                var mmDataTable = menuEvent.CurrentForm.DataSources.DataTables.Item("asgMorDt");
                                
                                // RowNo indexes the data table directly. The morDcECol value is
                                // used as the order's DocEntry, and the sOrLnNCol value is
                                // compared with VisOrder below.
                                int docEntry = mmDataTable.GetValue("morDcECol", SalesOrderContextMenuInitializer.RowNo);
                                int soLineId = mmDataTable.GetValue("sOrLnNCol", SalesOrderContextMenuInitializer.RowNo);


                                // A GetByKey result of 0 counts as success; any other value shows
                                // the retrieve error on the status bar.
                                Documents.ManufacturingOrder.IManufacturingOrder mor = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ManufacturingOrder);
                                if (mor.GetByKey(docEntry.ToString()) == 0)
                                {
                                    // Scans the order's sales order lines and deletes only the
                                    // first one whose VisOrder equals sOrLnNCol, which the refresh
                                    // branch of OnMenuClickAfter fills from LineNo.
                                    for (int i = 0; i < mor.SalesOrders.Count; i++)
                                    {
                                        mor.SalesOrders.SetCurrentLine(i);
                                        if (mor.SalesOrders.VisOrder == soLineId)
                                        {
                                            mor.SalesOrders.DelRowAtPos(i);
                                            break;
                                        }
                                    }
                                    // The table row is removed only after Update returns 0, so the
                                    // grid does not drop a row whose link is still stored.
                                    if (mor.Update() == 0)
                                    {

                                        mmDataTable.Rows.Remove(SalesOrderContextMenuInitializer.RowNo);
                                        // Outside add mode the form is switched to update mode; in
                                        // add mode the mode is left unchanged.
                                        if (menuEvent.CurrentForm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                            menuEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                    }
                                    else
                                        Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_SalesOrder_RemoveManufacturingOrder_CannotUpdateUDOError");
                                }
                                else
                                    Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_SalesOrder_RemoveManufacturingOrder_CannotRetrieveUDOError");
                            }
                            catch (Exception exc)
                            {
                                // The error is both shown on the status bar and registered; the
                                // menu event is still cancelled afterwards.
                                Core.UI.Tools.StatusBarTools.DisplayErrorMessage(exc.Message);
                                Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
                            }
                            finally
                            {
                                // Reset in finally, on success and failure alike, so the same row
                                // index is not acted on by a later click unless RowNo is set
                                // again.
                                SalesOrderContextMenuInitializer.RowNo = -1;
                            }
                        }
                        // On pane level 5 the standard handling of this menu is stopped in every
                        // case, whether or not a row was unlinked.
                        SetBubbleEvent(false);
                    }
                    else if (menuEvent.CurrentForm.PaneLevel == 1)
                    {
                        // On pane level 1, deleting lines is refused outright while the form is in
                        // update mode.
                        if (menuEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
                        {
                            Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_SalesOrder_CannotDeleteRowsInUpdateMode");
                            SetBubbleEvent(false);
                        }
                        else
                        if (menuEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                        {
                            // In OK mode the saved document is checked. RowNo is a 1-based matrix
                            // row, so RowNo - 1 indexes RDR1: for RowNo 3, LineNum is read from
                            // data source record 2. int.Parse throws on an empty value, and the
                            // outer catch rethrows it.
                            int docEntry = int.Parse(menuEvent.CurrentForm.DataSources.DBDataSources.Item("ORDR").GetValue("DocEntry", 0).Trim());
                            int docNum = int.Parse(menuEvent.CurrentForm.DataSources.DBDataSources.Item("ORDR").GetValue("DocNum", 0).Trim());
                            int lineNum = int.Parse(menuEvent.CurrentForm.DataSources.DBDataSources.Item("RDR1").GetValue("LineNum", SalesOrderContextMenuInitializer.RowNo - 1).Trim());

                            // RowNo is set to 0 before the check, so the clicked row is used up
                            // whether or not the deletion goes ahead.
                            SalesOrderContextMenuInitializer.RowNo = 0;
                            // A line already assigned to a manufacturing order may not be deleted;
                            // an unassigned line lets the standard deletion continue.
                            if (Exists(docEntry, docNum, lineNum))
                            {
                                Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_SalesOrder_CannotRemoveAlreadyAssignedRow");
                                SetBubbleEvent(false);
                            }
                        }
                    }
                }
            
                if (menuEvent.MenuUID == "1287")
                {
                    // The form is frozen while columns are changed cell by cell and unfrozen in
                    // the finally block.
                    var form = menuEvent.CurrentForm;

                    form.Freeze(true);

                    try
                    {
                        SAPbouiCOM.Matrix matrix = menuEvent.CurrentForm.Items.Item("38").Specific;
                        var cols = matrix.Columns;

                        var idenfificationColumsNames = new List<string>()
                        {
                            "U_DocEntry",
                            "U_DocNum",
                            "U_LineNum",
                            "U_ItemType",
                            "U_PickLine",
                            "U_PickType",
                            "U_PickEntry"
                        };

                        // Each listed column is made editable if needed (a refusal is swallowed),
                        // emptied for rows 1 to VisualRowCount - 1, and set back to read-only if
                        // it started that way.
                        foreach (var colName in idenfificationColumsNames)
                        {
                            var col = cols.Item(colName);

                            var editableColumAfterPaste = col.Editable;

                            try
                            {
                                if (!editableColumAfterPaste)
                                    col.Editable = true;
                            }
                            catch { }

                            for (int i = 1; i < matrix.VisualRowCount; i++)
                            {
                                matrix.SetCellWithoutValidation(i, colName, "");
                            }

                            if (!editableColumAfterPaste)
                                col.Editable = false;
                        }
                    }
                    finally
                    {
                        // The finally block puts the form into OK mode and unfreezes it even when
                        // a column lookup throws; without it the form would stay frozen.
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Asks BaseTechnologyQueries whether the sales order line is assigned to a manufacturing
        /// order. A docEntry or docNum of 0 or less throws before any query runs; lineNo is passed
        /// on as given. An empty result set throws as well. Otherwise the first field of the first
        /// record decides: any value above 0 means assigned. The recordset is cleaned in finally on
        /// every path after the query.
        /// </summary>
        private bool Exists(int docEntry, int docNum, int lineNo)
        {
            if (docEntry <= 0 || docNum <= 0)
                throw new Exception("DocEntry, DocNum and LineNo values must be defined.");

            var queryManager = new API.Queries.TechnologyQueries.BaseTechnologyQueries();
            var res = queryManager.IsSalesOrderAssignedToManufacturingOrder(string.Empty, docEntry, docNum, lineNo);

            try
            {
                if (res.RecordCount == 0)
                    throw new Exception("Invalid validation result.");

                if (res.Fields.Item(0).Value > 0)
                    return true;

                return false;
            }
            finally
            {
                res.CleanMemory();
            }
        }

        /// <summary>
        /// Runs after the standard handling. It resolves the form saved by OnMenuClickBefore,
        /// freezes it, and does the work for the clicked entry. When that work ends without an
        /// exception, it removes "asgnMorC1", "morCrtId" and "DORBEFEN_PickOrder" from menu "1280".
        /// The form is unfrozen on every path, and exceptions are rethrown.
        /// </summary>
        public override void OnMenuClickAfter(ref Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "5890")
                    return;

                // For the ATP entry, a flag "atp" is recorded for form type "139" in
                // FormDataHolder; the remaining steps still run.
                if (menuEvent.MenuUID.Equals(availableToPromiseMenuId))
                {
                    Core.UI.Tools.FormDataHolder.SetResource("139", "atp", true);
                }

                SAPbouiCOM.Form frm = null;
                // uidError becomes true once Forms.Item finds the saved UID. If it stays false (no
                // UID was saved, or the lookup threw), the active form is used, provided its
                // TypeEx is "139".
                bool uidError = false;
                bool confirmationRequired = false;

                if (!String.IsNullOrEmpty(formUid))
                {
                    try
                    {
                        frm = ConnectionHolder.Application.Forms.Item(formUid);
                        uidError = true;
                    }
                    catch (Exception)
                    {
                    }
                }
                if (uidError != true)
                {
                    frm = ConnectionHolder.Application.Forms.ActiveForm;
                    // A wrong active form is registered as an error, reported on the status bar,
                    // and the handler returns before anything is frozen.
                    if (frm.TypeEx != "139")
                    {
                        Core.Exceptions.ExceptionHandler.RegisterError("Invalid form type.", true);
                        ConnectionHolder.Application.StatusBar.SetText("Invalid form type.", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Warning);
                        return;
                    }
                }

                // Cleared here so the next click does not reuse this UID.
                formUid = "";
                frm.Freeze(true);
                try
                {
                    // After licence validation, the hidden button "morBtn1" is shown, clicked
                    // through the UI API and hidden again, so the action runs through that
                    // button's own click handling.
                    if (menuEvent.MenuUID == "asgnMorC1")
                    {
                        BaseForms.FormDispatcher.ValidateLicence(menuEvent.MenuUID);
                        var item = frm.Items.Item("morBtn1");

                        item.Visible = true;
                        item.Click();
                        item.Visible = false;
                    }
                    else
                    {
                        // For every other entry, this form's entry in
                        // SalesOrderEventHandler.MatrixRows is dropped.
                        if (SalesOrderEventHandler.MatrixRows.ContainsKey(frm.UniqueID))
                            SalesOrderEventHandler.MatrixRows.Remove(frm.UniqueID);
                    }

                    // Builds manufacturing orders for the whole document. The creation mode
                    // depends on the form mode and, when OADP.U_AprRDRMO is "Y" (any case), on
                    // whether the order is confirmed.
                    if (menuEvent.MenuUID == "morCrtDoc")
                    {
                        BaseForms.FormDispatcher.ValidateLicence(menuEvent.MenuUID);
                        
                        var isRequiredToRunSchedulingBasedOnConfirmationSetup = Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>(string.Empty, "OADP", "U_AprRDRMO").Equals("Y", StringComparison.CurrentCultureIgnoreCase);
                        var isOrderConfirmed = true;
                        // In OK mode, confirmation is read from the ORDR data source. In any other
                        // mode except add, the DocEntry is resolved from DocNum (item "8") and
                        // series (combo "88"), and Confirmed is queried from ORDR only when the
                        // setting is on.
                        if (frm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                        {
                            if (frm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                            {
                                if (frm.DataSources.DBDataSources.Item("ORDR").GetValue("Confirmed", 0).Trim() == "N")
                                    isOrderConfirmed = false;
                            }
                            else
                            {
                                int docNum = System.Convert.ToInt32((frm.Items.Item("8").Specific as SAPbouiCOM.EditText).Value);
                                int series = System.Convert.ToInt32((frm.Items.Item("88").Specific as SAPbouiCOM.ComboBox).Selected.Value);
                                int docEntry = SalesOrderEventHandler.GetSalesOrderDocEntry(docNum, series);
                                if (isRequiredToRunSchedulingBasedOnConfirmationSetup)
                                    isOrderConfirmed = Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>(string.Empty, "ORDR", "Confirmed", "DocEntry", docEntry).Equals("Y", StringComparison.InvariantCultureIgnoreCase);
                            }
                        }

                        // With the setting off, every order counts as confirmed. OK mode with
                        // setting "N" gives SemiCreationUpdate even for an unconfirmed order. With
                        // "Y" and Confirmed "N" the mode is SemiCreationAdd. Add mode always gives
                        // SemiCreationAdd.
                        if (!isRequiredToRunSchedulingBasedOnConfirmationSetup)
                            isOrderConfirmed = true;

                        CreateManufacturingOrdersForDocument(frm, (frm.Mode == SAPbouiCOM.BoFormMode.fm_ADD_MODE || !isOrderConfirmed) ? Tools.Schedule.Mode.SemiCreationAdd : Tools.Schedule.Mode.SemiCreationUpdate);
                    }

                    if (menuEvent.MenuUID == "morCrtId")
                    {
                        // Creates one order for a single line through the path that reads the
                        // static SalesOrderForm.Data.
                        CreateManufacturingOrderForRowOld(menuEvent);
                    }

                    // After any of these entries, "asgMorDt" is rebuilt from the database for the
                    // document found by DocNum and series. Errors are shown on the status bar
                    // instead of propagating.
                    if (
                        menuEvent.MenuUID == "1288" ||
                        menuEvent.MenuUID == "1289" ||
                        menuEvent.MenuUID == "1290" ||
                        menuEvent.MenuUID == "1291" ||
                        menuEvent.MenuUID == "1304"
                    )
                    {
                        try
                        {
                            int docNum = System.Convert.ToInt32((frm.Items.Item("8").Specific as SAPbouiCOM.EditText).Value);
                            int series = System.Convert.ToInt32((frm.Items.Item("88").Specific as SAPbouiCOM.ComboBox).Selected.Value);
                            var docEntry = SalesOrderEventHandler.GetSalesOrderDocEntry(docNum, series);

                            SAPbouiCOM.DataTable mmDataTable = frm.DataSources.DataTables.Item("asgMorDt");
                            // A docEntry of -1, or no assigned orders, leaves the table empty, so
                            // rows from an earlier document never remain.
                            if (docEntry != -1)
                            {
                                var mors = SalesOrderEventHandler.GetAssignedManufacturingOrders(docEntry);
                                if (mors.Count > 0)
                                {
                                    mmDataTable.Rows.Clear();
                                    mmDataTable.Rows.Add(mors.Count);
                                    for (int i = 0; i < mors.Count; i++)
                                    {
                                        mmDataTable.SetValue("rowNoCol", i, i + 1);
                                        mmDataTable.SetValue("morDcECol", i, mors[i].DocEntry);
                                        mmDataTable.SetValue("morDcNCol", i, mors[i].DocNum);
                                        mmDataTable.SetValue("sOrLnNCol", i, mors[i].LineNo);
                                        mmDataTable.SetValue("sOrLnCol", i, mors[i].SalesOrderLineNumber + 1);
                                        mmDataTable.SetValue("morItCCol", i, mors[i].ItemCode);
                                        mmDataTable.SetValue("morItDCol", i, mors[i].ItemName);
                                        // The status is stored already translated for display.
                                        mmDataTable.SetValue("morStatCol", i, Tools.DbTranslation.MORStatusTrans.GetTranslatedStatus(mors[i].MORStatus));
                                        mmDataTable.SetValue("morPQtyCol", i, mors[i].MORPlannedQuantity);
                                        mmDataTable.SetValue("morReqDCol", i, mors[i].MORRequiredDate);
                                    }
                                }
                                else
                                    mmDataTable.Rows.Clear();
                            }
                            else
                                mmDataTable.Rows.Clear();
                        }
                        catch (Exception ex)
                        { Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_SalesOrder_DataCouldNotBeRefreshedError", ex.Message); }
                    }

                    // The MRP relation map of the clicked line (brought from the repeat
                    // SalesOrderContextMenuEventHandler.cs, the only copy that answers this entry).
                    if (menuEvent.MenuUID == "shwMRLM")
                    {
                        // Each COM object obtained here is released in the finally block, whether
                        // or not the map opens.
                        SAPbouiCOM.Items items = menuEvent.CurrentForm.Items;
                        SAPbouiCOM.Item docNumItem = items.Item("8");
                        var docNumField = docNumItem.Specific as SAPbouiCOM.EditText;

                        SAPbouiCOM.Item docSeriesItem = items.Item("88");
                        var docSeriesCB = docSeriesItem.Specific as SAPbouiCOM.ComboBox;
                        try
                        {
                            int docNum = System.Convert.ToInt32(docNumField.Value);
                            int docSeries = System.Convert.ToInt32(docSeriesCB.Selected.Value);
                            int docEntry = SalesOrderEventHandler.GetSalesOrderDocEntry(docNum, docSeries);
                            // The map opens only for a row with RowNo above 0 on a document that
                            // resolves to a positive DocEntry; RowNo - 1 is that row's RDR1 index.
                            if (SalesOrderContextMenuInitializer.RowNo > 0 && docEntry > 0)
                            {
                                int lineNum = int.Parse(menuEvent.CurrentForm.DataSources.DBDataSources.Item("RDR1").GetValue("LineNum", SalesOrderContextMenuInitializer.RowNo - 1).Trim());

                                // The plug-in form receives document type "17", the DocEntry and
                                // the line's LineNum; the remaining keys are passed empty or as
                                // "false".
                                API.UI.FormOpener.OpenAppEnginePluginForm("DORBEFEN_PPF_MAP", new Dictionary<string, string>() {
                                                { "recCode", String.Empty },
                                                { "scenarioCode", String.Empty },
                                                { "docType", "17" },
                                                { "docKey", docEntry.ToString() },
                                                { "docLineNum",lineNum.ToString() },
                                                { "includeUnrealizedRecommendations", "false" },
                                                { "runId", String.Empty }
                                            });
                            }
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(docSeriesCB, docSeriesItem, docNumField, docNumItem, items);
                        }
                    }

                    // Each entry is checked with Exists before RemoveEx, so an entry that is not
                    // present causes no error.
                    var menuItem = ConnectionHolder.Application.Menus.Item("1280");
                    if (menuItem.SubMenus.Exists("asgnMorC1"))
                        menuItem.SubMenus.RemoveEx("asgnMorC1");
                    if (menuItem.SubMenus.Exists("morCrtId"))
                        menuItem.SubMenus.RemoveEx("morCrtId");

                    if (menuItem.SubMenus.Exists("DORBEFEN_PickOrder"))
                        menuItem.SubMenus.RemoveEx("DORBEFEN_PickOrder");
                }
                finally
                {
                    // Unfreezes on every path once the form was frozen, including when a branch
                    // throws.
                    frm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Collects one RowData per row of matrix "38" that has an item code, reading the cells as
        /// they stand on the form. Rows 1 to RowCount - 1 are read. DocNum, DocEntry and LineNum
        /// fall back to 0 when the data sources cannot supply them. Each row costs one internal
        /// lead time query.
        /// </summary>
        private List<Forms.SAP.SalesOrder.RowData> GetFromMatrix(SAPbouiCOM.Form frm)
        {
            List<Forms.SAP.SalesOrder.RowData> lst = new List<Forms.SAP.SalesOrder.RowData>();
            var matrix = frm.Items.Item("38").Specific as SAPbouiCOM.Matrix;
            var rdrDBDataSource = frm.DataSources.DBDataSources.Item("RDR1");
            int docNum = 0;
            try
            { docNum = System.Convert.ToInt32(frm.DataSources.DBDataSources.Item("ORDR").GetValue("DocNum", 0).Trim()); }
            catch { }
            for (int i = 1; i < matrix.RowCount; i++)
            {
                // Outside add mode, DocEntry and LineNum are read from RDR1 at index i - 1 when
                // Size is at least i - 1. A failed read, or add mode, leaves both at 0.
                var isInvalidDataSource = frm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE && !(rdrDBDataSource.Size < i - 1);

                int docEntry = 0;
                int lineNum = 0;

                if (isInvalidDataSource == true)
                {
                    try
                    { docEntry = System.Convert.ToInt32(rdrDBDataSource.GetValue("DocEntry", (i - 1))); }
                    catch { }
                    try
                    { lineNum = System.Convert.ToInt32(rdrDBDataSource.GetValue("LineNum", (i - 1))); }
                    catch { }
                }

                var itemCode = (matrix.GetCellSpecific("1", i) as SAPbouiCOM.EditText).Value.Trim();

                if (!string.IsNullOrEmpty(itemCode))
                {
                    // The quantity is parsed with the invariant culture, so "12.5" reads as 12.5
                    // regardless of the user's locale.
                    double invQty = System.Convert.ToDouble((matrix.GetCellSpecific("10002117", i) as SAPbouiCOM.EditText).Value.Trim(), System.Globalization.CultureInfo.InvariantCulture);
                    string whsCode = (matrix.GetCellSpecific("24", i) as SAPbouiCOM.EditText).Value.Trim();
                    string revision = (matrix.GetCellSpecific("U_Revision", i) as SAPbouiCOM.EditText).Value.Trim();
                    string dueDateStr = (matrix.GetCellSpecific("25", i) as SAPbouiCOM.EditText).Value.Trim();
                    string project = (matrix.GetCellSpecific("2004", i) as SAPbouiCOM.EditText).Value.Trim();
                    // An empty due date becomes DateTime.MinValue, which CreateNewMors later
                    // rejects with a message naming the item. A non-empty value must match
                    // yyyyMMdd or ParseExact throws.
                    DateTime shipDate = String.IsNullOrEmpty(dueDateStr) ? DateTime.MinValue : DateTime.ParseExact(dueDateStr, "yyyyMMdd", null);

                    string shipDateStr = (matrix.GetCellSpecific("25", i) as SAPbouiCOM.EditText).Value.Trim();
                    string shipTimeStr = (matrix.GetCellSpecific("U_DelTime", i) as SAPbouiCOM.EditText).Value.Trim();

                    string receiptDateStr = (matrix.GetCellSpecific("U_RecDate", i) as SAPbouiCOM.EditText).Value.Trim();
                    string receiptTimeStr = (matrix.GetCellSpecific("U_RecTime", i) as SAPbouiCOM.EditText).Value.Trim();

                    // Date and time cells are combined into single DateTime values for shipping
                    // and receipt; shipTime also drives the lead time lookup below.
                    DateTime shipTime = Core.UI.Tools.DateAndTimeConversionsToolClass.ConvertDateAndTimeStringsToDateTimeObject(shipDateStr, shipTimeStr);
                    DateTime receiptTime = Core.UI.Tools.DateAndTimeConversionsToolClass.ConvertDateAndTimeStringsToDateTimeObject(receiptDateStr, receiptTimeStr);

                    SAPbouiCOM.EditText cardCodeText = (frm.Items.Item("4").Specific as SAPbouiCOM.EditText);
                    // Lead time is looked up per row from the value of item "4" together with item
                    // code, revision, warehouse and ship time.
                    var internalLeadTime = API.Queries.Query.SchedulingQueries.GetValueOfInternalLeadTime(string.Empty, string.Empty, cardCodeText.Value, itemCode, revision, whsCode, shipTime, false, true);

                    string projectCode = (matrix.GetCellSpecific("31", i) as SAPbouiCOM.EditText).Value.Trim();

                    if (!string.IsNullOrEmpty(itemCode))
                        lst.Add(new Forms.SAP.SalesOrder.RowData(itemCode, invQty, whsCode, revision, shipDate, docEntry, lineNum, docNum, projectCode, project, shipTime, receiptTime, internalLeadTime));
                }
            }
            return lst;
        }

        /// <summary>
        /// Builds the same RowData list from the saved ORDR and RDR1 records, one entry per RDR1
        /// record with a non-empty ItemCode. Parse failures are not caught here: an empty ShipDate,
        /// DocEntry or LineNum throws out of the method.
        /// </summary>
        private List<Forms.SAP.SalesOrder.RowData> GetFromDBdatasource(SAPbouiCOM.Form form)
        {
            var ordrDBDataSource = form.DataSources.DBDataSources.Item("ORDR");
            var rdrDBDataSource = form.DataSources.DBDataSources.Item("RDR1");
            List<Forms.SAP.SalesOrder.RowData> lst = new List<Forms.SAP.SalesOrder.RowData>();

            for (int i = 0; i < rdrDBDataSource.Size; i++)
            {
                int docNum = System.Convert.ToInt32(ordrDBDataSource.GetValue("DocNum", 0).Trim());
                System.Globalization.CultureInfo invariantCulture = System.Globalization.CultureInfo.InvariantCulture;

                var itemCode = rdrDBDataSource.GetValue("ItemCode", i).TrimEnd();

                if (!string.IsNullOrEmpty(itemCode))
                {
                    // InvQty is parsed with the invariant culture, independent of the user's
                    // locale.
                    double InvQty = System.Convert.ToDouble(rdrDBDataSource.GetValue("InvQty", i), invariantCulture);
                    string whsCode = rdrDBDataSource.GetValue("WhsCode", i).TrimEnd();
                    string revCode = rdrDBDataSource.GetValue("U_Revision", i).TrimEnd();
                    // ShipDate must be in yyyyMMdd form; unlike the matrix path, an empty value
                    // throws here instead of becoming MinValue.
                    DateTime ShipDate = DateTime.ParseExact(rdrDBDataSource.GetValue("ShipDate", i).Trim(), "yyyyMMdd", null);
                    int DocEntry = System.Convert.ToInt32(rdrDBDataSource.GetValue("DocEntry", i).Trim());
                    int LineNo = System.Convert.ToInt32(rdrDBDataSource.GetValue("LineNum", i).Trim());
                    string project = rdrDBDataSource.GetValue("Project", i).Trim();
                    string projectCode = rdrDBDataSource.GetValue("OcrCode", i).Trim();

                    string shipDateStr = rdrDBDataSource.GetValue("ShipDate", i).Trim();
                    string shipTimeStr = rdrDBDataSource.GetValue("U_DelTime", i).Trim();

                    string receiptDateStr = rdrDBDataSource.GetValue("U_RecDate", i).Trim();
                    string receiptTimeStr = rdrDBDataSource.GetValue("U_RecTime", i).Trim();

                    DateTime shipTime = Core.UI.Tools.DateAndTimeConversionsToolClass.ConvertDateAndTimeStringsToDateTimeObject(shipDateStr,
                                                                                                                               shipTimeStr);
                    DateTime receiptTime = Core.UI.Tools.DateAndTimeConversionsToolClass.ConvertDateAndTimeStringsToDateTimeObject(receiptDateStr,
                                                                                                                                   receiptTimeStr);
                    SAPbouiCOM.EditText cardCodeText = (form.Items.Item("4").Specific as SAPbouiCOM.EditText);

                    var internalLeadTime = API.Queries.Query.SchedulingQueries.GetValueOfInternalLeadTime(string.Empty, string.Empty, cardCodeText.Value, itemCode, revCode, whsCode, shipTime, false, true);
                    

                    if (!string.IsNullOrEmpty(itemCode))
                        lst.Add(new Forms.SAP.SalesOrder.RowData(itemCode, InvQty, whsCode, revCode, ShipDate, DocEntry, LineNo, docNum, project, projectCode, shipTime, receiptTime,internalLeadTime));
                }
            }
            return lst;
        }

        /// <summary>
        /// Chooses the data source by form mode: OK mode reads the saved records, and every other
        /// mode reads the matrix as shown. ORDR's CardCode is then passed on as the business
        /// partner used for the priority lookup.
        /// </summary>
        private void CreateManufacturingOrdersForDocument(SAPbouiCOM.Form form, CylaLia.ProcessForce.Tools.Schedule.Mode mode = Tools.Schedule.Mode.SemiCreationAdd)
        {
            var lst = new List<Forms.SAP.SalesOrder.RowData>();
            if (form.Mode != SAPbouiCOM.BoFormMode.fm_OK_MODE)
            {
                lst = GetFromMatrix(form);
            }
            else
            {
                lst = GetFromDBdatasource(form);
            }

            var cardCode = form.DataSources.DBDataSources.Item("ORDR").GetValue("CardCode", 0).ToString().Trim();
            CreateManufacturingOrdersForDocument_logic(form.UniqueID, cardCode, lst, mode);
        }

        /// <summary>
        /// Turns a list of sales order lines into a scheduling result and opens the results form.
        /// Existing orders linked to a line go into parameters2Create and reduce that line's
        /// outstanding quantity. The remainder becomes new orders in parameters, and only those are
        /// passed to ScheduleManager. A failure inside is registered and shown, the progress bar is
        /// closed, and the results form is not opened.
        /// </summary>
        [LogAspect]
        internal void CreateManufacturingOrdersForDocument_logic(string ParentFormUID, string businessPartnerName, List<Forms.SAP.SalesOrder.RowData> lst, CylaLia.ProcessForce.Tools.Schedule.Mode mode = Tools.Schedule.Mode.SemiCreationAdd)
        {
            try
            {
                List<Forms.SAP.SalesOrder.RowData> rowDatas = lst;

                // With a debug session active, the inputs are recorded as a debug action before
                // any work starts.
                if (Core.Diagnostics.DiagnosticManager.IsDebugSessionActive(string.Empty))
                {
                    
                    Core.Diagnostics.DiagnosticManager.GetDebugSession(string.Empty).Actions.Add(SalesOrderOpenSchedulingDiagnosticAction.PrepareDebugAction(ParentFormUID, businessPartnerName, rowDatas, mode));
                }
                // Read once for the partner; CreateNewMors sets it on each new order unless it is
                // 0. This call sits outside the inner try, so an exception from it reaches the
                // caller instead of the status handling below.
                int priorityToBeSet = GetDefaultPriorityForCurrentBusinnesPartner(businessPartnerName);
                
                CylaLia.ProcessForce.API.Scheduling.MultiScheduleParameters parameters = new API.Scheduling.MultiScheduleParameters(string.Empty);
                var parameters2Create = new API.Scheduling.MultiScheduleParameters(string.Empty);
                // The bar is sized rowDatas.Count + 2. With 3 lines, the first text is "1/5" and
                // the text set just before scheduling is "4/5".
                Core.UI.ProgressBars.ProgressBarManager pbManager = new Core.UI.ProgressBars.ProgressBarManager(ConnectionHolder.Application,
                                                                                                                 "DORBEFEN_CreateSchedulingReport",
                                                                                                                 (rowDatas.Count + 2));

                // When OADP.U_MatPhMO is "Y", the phantom check below is skipped and phantom lines
                // are processed like any other.
                var techInOSRI = Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>(string.Empty, "OADP", "U_MatPhMO").Equals("Y", StringComparison.InvariantCultureIgnoreCase);
                try
                {
                    pbManager.SetText(string.Format("{0}/{1}", 1, rowDatas.Count + 2));
                    pbManager.NextPosition();
                    var linesToCommit = new List<Tuple<string, Forms.SAP.SalesOrder.RowData>>();
                    int i = 0;
                    foreach (var item in rowDatas)
                    {
                        // A line whose item and revision are flagged U_MatPhantom = "Y" in
                        // @DORBEFEN_IDT1 gets no manufacturing order.
                        if (!techInOSRI && Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_IDT1", "U_MatPhantom", new[] { "U_ParentItemCode", "U_Code" }, item.ItemCode, item.Revision) == "Y")
                            continue; //skip phantoms

                        // Lines whose item and revision give no BOM code are skipped altogether;
                        // the BOM code is also the key for the bulk BOM load after the loop.
                        var currentBomName = API.Tools.ItemUtils.Technology.GetBomCode(string.Empty, item.ItemCode, item.Revision);
                        if (!string.IsNullOrEmpty(currentBomName))
                        {
                            List<int> mors2Create = new List<int>();
                            // Every order already related to this line, plus every order
                            // GetListOfMorsWithAllRelationsToCurrentMor finds related to it, ends
                            // up in mors2Create. These are existing orders, each later loaded by
                            // key.
                            var rs = API.Queries.Query.TechnologyQueries.GetRelatedMorToSalesOrder(string.Empty, item.DocEntry, item.ItemCode, item.Revision, item.LineNum);
                            try
                            {
                                for (int j = 0; j < rs.RecordCount; j++)
                                {
                                    // The first field of each record is an order DocEntry; the
                                    // relation walk appends further entries to the same list
                                    // through ref.
                                    int DocEntry = rs.Fields.Item(0).Value;
                                    mors2Create.Add(DocEntry);
                                    API.Documents.ManufacturingOrder.IManufacturingOrder mor = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ManufacturingOrder);
                                    mor.GetByKey(DocEntry.ToString());
                                    (mor as API.Documents.ManufacturingOrder.ManufacturingOrder).GetListOfMorsWithAllRelationsToCurrentMor(DocEntry, ref mors2Create);
                                    rs.MoveNext();
                                }
                            }
                            finally { rs.Dispose(); }
                            // With related orders present, each is loaded with Create set to
                            // false, its tree is placed in parameters2Create, and its quantity is
                            // summed. A line without related orders is committed with its full
                            // quantity.
                            if (mors2Create.Count > 0)
                            {
                                var qtyAssigned = 0.0;
                                foreach (var docEntry in mors2Create)
                                {
                                    API.Documents.ManufacturingOrder.IManufacturingOrder mor = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ManufacturingOrder);
                                    mor.GetByKey(docEntry.ToString());
                                    (mor as API.Documents.ManufacturingOrder.ManufacturingOrder).Create = false;
                                    var parentEntry = 0;
                                    int nrOfParents = 0;
                                    var topLevelMor = (mor as API.Documents.ManufacturingOrder.ManufacturingOrder).GetFirstMorDocEntryInExtendedRelationsTree(mor.DocEntry, ref nrOfParents, true);
                                    if (mor.U_ParentMorDocEntry > 0)
                                        parentEntry = API.Tools.ItemUtils.Technology.GetFirstMor(string.Empty, mor.U_ParentMorDocEntry);
                                    // The anchor is chosen as follows. With no parent, with a
                                    // parent chain that starts at this order, or with more than
                                    // one parent, the top of the extended relation tree is used;
                                    // otherwise this order is used. The anchor's child orders are
                                    // then added, or the order itself when the anchor has none.
                                    if (parentEntry == 0 || parentEntry == mor.DocEntry || nrOfParents > 1)//if nrOfParents == 1, then we already know this tree should be added at top
                                        parentEntry = topLevelMor;
                                    else
                                    {
                                        parentEntry = mor.DocEntry;
                                    }
                                    (mor as API.Documents.ManufacturingOrder.ManufacturingOrder).CalculateScheduleResultAdditionalFields();
                                    var childrenMors = API.Tools.ItemUtils.Technology.GetChildMors(string.Empty, parentEntry);
                                    if (childrenMors.Count > 0)
                                    {
                                        foreach (var childDocEntry in childrenMors)
                                        {
                                            API.Documents.ManufacturingOrder.IManufacturingOrder childmor = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ManufacturingOrder);
                                            childmor.GetByKey(childDocEntry.ToString());
                                            (childmor as API.Documents.ManufacturingOrder.ManufacturingOrder).Create = false;

                                            (childmor as API.Documents.ManufacturingOrder.ManufacturingOrder).CalculateScheduleResultAdditionalFields();

                                            if (!parameters2Create.InputList.Contains(childmor))
                                                parameters2Create.Add(childmor);
                                        }
                                    }
                                    else
                                    {
                                        if (!parameters2Create.InputList.Contains(mor))
                                            parameters2Create.Add(mor);
                                    }
                                    // Every order in mors2Create counts towards qtyAssigned,
                                    // including those reached only through relations.
                                    qtyAssigned += mor.U_Quantity;
                                }
                                // Only an uncovered remainder is committed. For a line of 10 with
                                // existing orders totalling 4, ExistedQuantity becomes 4 and
                                // CreateNewMors plans 6. A total of 10 or more adds nothing for
                                // that line.
                                if (item.Quantity - qtyAssigned > 0)
                                {
                                    item.ExistedQuantity = qtyAssigned;
                                    linesToCommit.Add(new Tuple<string, Forms.SAP.SalesOrder.RowData>(currentBomName, item));
                                }

                                pbManager.NextPosition();
                                pbManager.SetText(string.Format("{0}/{1}", ++i, rowDatas.Count + 2));

                            }
                            else
                                linesToCommit.Add(new Tuple<string, Forms.SAP.SalesOrder.RowData>(currentBomName, item));
                        }
                    }
                    // All BOMs needed by the committed lines are loaded in one bulk call and
                    // indexed by Code in a concurrent dictionary. Every new order receives that
                    // dictionary as ReferenceDictionary while the lines are processed in parallel.
                    var boms = CylaLia.ProcessForce.API.Tools.BulkUdoConverter.GetBulkObjects<string, CylaLia.ProcessForce.API.Documents.BillOfMaterials.IBillOfMaterial>(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.BillOfMaterials, linesToCommit.Select(p => p.Item1));
                    System.Collections.Concurrent.ConcurrentDictionary<string, CylaLia.ProcessForce.API.Documents.BillOfMaterials.IBillOfMaterial> ReferencesDictionary = new System.Collections.Concurrent.ConcurrentDictionary<string, CylaLia.ProcessForce.API.Documents.BillOfMaterials.IBillOfMaterial>();
                    boms.ForEach(p => ReferencesDictionary.TryAdd(p.Code, p));

                    // U_DflSchMtd "B" makes new orders end at their release date instead of
                    // starting now. U_UseDflSchMtdInSchBoard "Y" also lets that setting choose the
                    // scheduling method; otherwise the method stays Backward.
                    bool SchDirBwrd = Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_CONFIG", "U_DflSchMtd").Equals("B", StringComparison.InvariantCultureIgnoreCase);
                    bool SetSchDir = Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_CONFIG", "U_UseDflSchMtdInSchBoard").Equals("Y", StringComparison.InvariantCultureIgnoreCase);

                    // Lines are built in parallel, and CreateNewMors takes _lock around its writes
                    // to parameters.InputList and the progress bar. An exception in any line
                    // surfaces as an AggregateException, which is why the catch below prefers
                    // InnerException.
                    System.Threading.Tasks.Parallel.ForEach(linesToCommit, line =>
                    {
                        CreateNewMors(rowDatas, priorityToBeSet, parameters, pbManager, ref i, ReferencesDictionary, SchDirBwrd, SetSchDir, line);
                    });

                    pbManager.NextPosition();
                    pbManager.SetText(string.Format("{0}/{1}", rowDatas.Count + 1, rowDatas.Count + 2));
                    var scheduleManager = new API.Scheduling.ScheduleManager(string.Empty);

                    // Parent links and lower-level children are set up only after all parallel
                    // additions have finished; each order then gets a fresh Guid key before
                    // scheduling.
                    parameters.UpdateParents();
                    parameters.CreateLowerlevelChildren();

                    foreach (API.Documents.ManufacturingOrder.IManufacturingOrder item in parameters.InputList)
                    {
                        var morItem = item as API.Documents.ManufacturingOrder.ManufacturingOrder;
                        var g = System.Guid.NewGuid();
                        morItem.Key = g.ToString();
                    }

                    // Only the new orders in parameters are scheduled.
                    var result = scheduleManager.Schedule(parameters);
                    parameters2Create.UpdateParents();
                    parameters2Create.CreateLowerlevelChildren();

                    // The existing orders are linked, sorted and appended after the scheduled ones
                    // without being scheduled themselves.
                    parameters2Create.SortMor();
                    result.Results.AddRange(parameters2Create.InputList);

                    pbManager.NextPosition();
                    // The results form is configured through static properties, so they are set
                    // here before Dispatch loads the form further down.
                    Forms.Custom.MORScheduleResults.MORScheduleResultsForm.Title = Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_SchedulingBoard");
                    Forms.Custom.MORScheduleResults.MORScheduleResultsForm.Mode = mode;
                    Forms.Custom.MORScheduleResults.MORScheduleResultsForm.ResultsToLoad = result;
                    Forms.Custom.MORScheduleResults.MORScheduleResultsForm.ScheduleMode = "B";
                    Forms.Custom.MORScheduleResults.MORScheduleResultsForm.isAddRowsButtonVisible = false;



                }
                catch (Exception ex)
                {
                    if (ex.InnerException != null)
                        Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.InnerException.Message, true, ex.InnerException);
                    else
                        Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    // Returning here leaves the results form unopened after a failure; the finally
                    // block still stops and disposes the bar.
                    return;
                }
                finally
                {
                    pbManager.Stop();
                    pbManager.Dispose();
                }
                // Reached only on success: the results form receives the parent form UID and the
                // sales order flag, and is then loaded.
                Forms.Custom.MORScheduleResults.MORScheduleResultsForm.ParentOrderRecomendationForm = ParentFormUID;
                Forms.Custom.MORScheduleResults.MORScheduleResultsForm.FromSalesOrder = true;
                BaseForms.FormDispatcher.Dispatch("DORBEFEN_MORSEMRESH").LoadForm();
            }
            catch (Exception)
            { throw; }
        }

        /// <summary>
        /// Builds new orders for one committed line. The outstanding quantity, Quantity minus
        /// ExistedQuantity, is split by GetSubChildQty, and one order is made per part. Each order
        /// is linked to the sales order line and brings its semi-product child orders. Calls run
        /// concurrently, so shared collections and the counter are touched only under _lock.
        /// </summary>
        private void CreateNewMors(List<Forms.SAP.SalesOrder.RowData> lst, int priorityToBeSet, API.Scheduling.MultiScheduleParameters parameters, ProgressBarManager pbManager, ref int i, System.Collections.Concurrent.ConcurrentDictionary<string, CylaLia.ProcessForce.API.Documents.BillOfMaterials.IBillOfMaterial> ReferencesDictionary, bool SchDirBwrd, bool SetSchDir, Tuple<string, Forms.SAP.SalesOrder.RowData> line)
        {
            var currentBomName = line.Item1;
            var item = line.Item2;
            
            // MinValue comes from an empty due date in GetFromMatrix; MaxValue is rejected too.
            // The exception aborts the whole parallel run.
            if (item.ShipDate == DateTime.MinValue || item.ShipDate == DateTime.MaxValue)
            {
                throw new Exception(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_CreateMorFromSORDeliveryDateIsMissingForItem", item.ItemCode));
            }
            var quantities2Create = API.Tools.ItemUtils.Technology.GetSubChildQty(string.Empty, item.ItemCode, item.Quantity - item.ExistedQuantity);
            foreach (var q in quantities2Create)
            {
                API.Documents.ManufacturingOrder.ManufacturingOrder documentToCreate = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ManufacturingOrder);
                documentToCreate.ReferenceDictionary = ReferencesDictionary;
                documentToCreate.Create = true;
                documentToCreate.U_BOMCode = currentBomName;
                documentToCreate.U_Quantity = q;
                documentToCreate.U_Warehouse = item.WarehouseCode;
                documentToCreate.U_Project = item.ProjectCode;

                if (priorityToBeSet != 0)
                {
                    documentToCreate.U_Priority = priorityToBeSet;
                }

                documentToCreate.U_SchedulingMtd = API.Documents.ManufacturingOrder.PF_MORSchedulingMthd.Backward;

                documentToCreate.OriginalDeliveryDateTime = item.DeliveryDateTime;
                documentToCreate.DeliveryDateTime = item.DeliveryDateTime;
                documentToCreate.InternalLeadTime = item.InternalLeadTime;

                DateTime releaseDate;
                // The release date is the delivery time minus the internal lead time: a delivery
                // at 16:00 with an 8-hour lead time releases at 08:00 the same day. A MinValue
                // delivery is kept as is, because subtracting from it would throw
                // ArgumentOutOfRangeException.
                if (documentToCreate.DeliveryDateTime.Value == DateTime.MinValue)
                {
                    releaseDate = documentToCreate.DeliveryDateTime.Value;
                }
                else
                {
                    releaseDate = documentToCreate.DeliveryDateTime.Value - documentToCreate.InternalLeadTime.Value;
                }
                

                // Both the required date and the required time take the release date.
                documentToCreate.U_RequiredDate = releaseDate;
                ((API.Documents.ManufacturingOrder.IManufacturingOrder)documentToCreate).U_RequiredTime = releaseDate;
                // In backward mode the planned end is the release date; otherwise the planned
                // start is the company's current date and time.
                if (SchDirBwrd)
                {
                    documentToCreate.U_PlannedEndDate = releaseDate;
                    ((API.Documents.ManufacturingOrder.IManufacturingOrder)documentToCreate).U_PlannedEndTime = releaseDate;
                }
                else
                {
                    documentToCreate.U_PlannedStartDate = Core.Connection.ConnectionHolder.GetCompanyDateTime();
                    ((API.Documents.ManufacturingOrder.IManufacturingOrder)documentToCreate).U_PlannedStartTime = Core.Connection.ConnectionHolder.GetCompanyDateTime();
                }
                // The scheduling method follows the configured direction only when SetSchDir is
                // on; otherwise it is Backward.
                if (SetSchDir)
                {
                    documentToCreate.U_SchedulingMtd = SchDirBwrd ? API.Documents.ManufacturingOrder.PF_MORSchedulingMthd.Backward : API.Documents.ManufacturingOrder.PF_MORSchedulingMthd.Forward;
                }
                else
                {
                    documentToCreate.U_SchedulingMtd = API.Documents.ManufacturingOrder.PF_MORSchedulingMthd.Backward;

                }

                // Links the order to the originating sales order line by DocEntry, LineNum and
                // DocNum, with this part's quantity q.
                documentToCreate.SalesOrders.U_DocEntry = item.DocEntry;
                documentToCreate.SalesOrders.U_ItemCode = item.ItemCode;
                documentToCreate.SalesOrders.U_ItemName = Core.DI.Tools.ItemUtils.GetItemName(string.Empty, item.ItemCode);
                documentToCreate.SalesOrders.U_Quantity = q;
                documentToCreate.SalesOrders.U_LineNo = item.LineNum;
                documentToCreate.SalesOrders.U_DocNo = item.DocNum.ToString();
                documentToCreate.SalesOrders.U_WhsCode = item.WarehouseCode;
                // Formulas are recalculated only when the document reports that it needs it, after
                // every field above has been set.
                if (documentToCreate.RecalcRequired())
                {
                    documentToCreate.RecalcFormulas();
                }

                // The parent and its child orders are appended in one locked step, so no other
                // thread's orders land between them in InputList.
                var childrenMors = documentToCreate.GetMorListForSemiProductInternal();
                lock (_lock)
                {
                    parameters.InputList.Add(documentToCreate);
                    parameters.InputList.AddRange(childrenMors);
                }
                foreach (API.Documents.ManufacturingOrder.IManufacturingOrder childMorDoc in childrenMors)
                {
                    (childMorDoc as API.Documents.ManufacturingOrder.ManufacturingOrder).CalculateScheduleResultAdditionalFields();
                }
            }

            // Progress advances once per line under the lock, because i is shared by all parallel
            // calls through ref.
            lock (_lock)
            {
                pbManager.NextPosition();
                pbManager.SetText(string.Format("{0}/{1}", ++i, lst.Count + 2));
            }
        }

        /// <summary>
        /// Reads U_DfltPrty from OCRD for the given CardCode. int.Parse throws if the field comes
        /// back empty or non-numeric, so callers get an exception rather than a default.
        /// </summary>
        private int  GetDefaultPriorityForCurrentBusinnesPartner(string businessPartnerName)
        {
            string prioritystr = "";
            var queryManager = new Core.DI.Database.QueryManager();
            queryManager.SimpleTableName = "OCRD";
            queryManager.SetSimpleWhereFields("CardCode");
            queryManager.SetSimpleResultFields("U_DfltPrty");
            using (var rs = queryManager.ExecuteSimpleParameters(string.Empty, businessPartnerName))
            {
                prioritystr = rs.Fields.Item(0).Value.ToString();
            }
            return int.Parse(prioritystr);
        }

        /// <summary>
        /// Passes through to the three-argument overload; orderInterval has no effect on the
        /// result.
        /// </summary>
        private List<double> GetQuantitiesToCreate(double Qty, double MaxQty, double MinQty, double orderInterval)
        {
            return GetQuantitiesToCreate(Qty, MaxQty, MinQty);
        }

        /// <summary>
        /// Splits Qty by minimum and maximum order quantities, where 0 means no limit. When both
        /// are 0 the result is Qty alone. With only a minimum, the result is Qty if larger, else
        /// the minimum. Otherwise a quantity below the minimum is raised to it, one up to the
        /// maximum is kept, and a larger one yields the maximum followed by a split of the rest.
        /// For Max 100 and Min 20, Qty 250 gives 100, 100, 50 and Qty 210 gives 100, 100, 20.
        /// </summary>
        private List<double> GetQuantitiesToCreate(double Qty, double MaxQty, double MinQty)
        {
            List<double> quantities = new List<double>();
            if (MaxQty == 0 && MinQty == 0)
            {
                quantities.Add(Qty);
                return quantities;
            }
            if (MinQty != 0 && MaxQty == 0)
            {
                if (Qty > MinQty)
                {
                    quantities.Add(Qty);
                    return quantities;
                }
                else
                {
                    quantities.Add(MinQty);
                    return quantities;
                }
            }

            if (Qty < MinQty)
            {
                quantities.Add(MinQty);
                return quantities;
            }
            if (Qty <= MaxQty)
            {
                quantities.Add(Qty);
                return quantities;
            }
            else
            {
                quantities.Add(MaxQty);
                quantities.AddRange(GetQuantitiesToCreate(Qty - MaxQty, MaxQty, MinQty));
                return quantities;
            }
        }

        /// <summary>
        /// Fills the minimum, maximum and multiple order quantities for the line's item through
        /// ItemUtils.GetMinMaxQty.
        /// </summary>
        private void GetMinMaxOrderQty(Forms.SAP.SalesOrder.RowData item, ref double minOrderQty, ref double maxOrderQty, ref double ordrMultiQty)
        {
            API.Tools.ItemUtils.GetMinMaxQty(string.Empty, item.ItemCode, ref minOrderQty, ref maxOrderQty, ref ordrMultiQty);
        }

        /// <summary>
        /// Creates one manufacturing order for a single line from the static SalesOrderForm.Data.
        /// It opens form "DORBEFEN_6", and only when the loaded form's TypeEx is
        /// "DORBEFEN_ManufacOrd" does it load the order from the form, fill in the line's data,
        /// schedule it and write it back. Inner errors are registered and shown. The form is
        /// unfrozen and Data is reset on every path.
        /// </summary>
        private static void CreateManufacturingOrderForRowOld(CylaLia.Core.UI.Events.PMenuEvent menuEvent)
        {
            try
            {
                API.Documents.ManufacturingOrder.IManufacturingOrder mor = (API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ManufacturingOrder) as API.Documents.ManufacturingOrder.IManufacturingOrder);
                var orderForm = BaseForms.FormDispatcher.Dispatch("DORBEFEN_6").LoadForm();
                try
                {
                    orderForm.Freeze(true);
                    if (orderForm.TypeEx == "DORBEFEN_ManufacOrd")
                    {
                        (mor as API.Core.UIUDOBean).LoadFromForm(orderForm);
                        mor.RecalculateManufacturingTimes = true;
                        SAPbouiCOM.EditText cardCodeText = (menuEvent.CurrentForm.Items.Item("4").Specific as SAPbouiCOM.EditText);

                        var internalLeadTime = API.Queries.Query.SchedulingQueries.GetValueOfInternalLeadTime(string.Empty, string.Empty, cardCodeText.Value, Forms.SAP.SalesOrder.SalesOrderForm.Data.ItemCode, Forms.SAP.SalesOrder.SalesOrderForm.Data.Revision, Forms.SAP.SalesOrder.SalesOrderForm.Data.WarehouseCode, Forms.SAP.SalesOrder.SalesOrderForm.Data.DeliveryDateTime, false, true);
                        // The release date is the line's delivery time minus the lead time looked
                        // up for the value of item "4", item, revision and warehouse.
                        var releaseDate = Forms.SAP.SalesOrder.SalesOrderForm.Data.DeliveryDateTime - internalLeadTime;

                        mor.U_RequiredDate = releaseDate;
                        mor.U_RequiredTime = releaseDate;

                        // With config "B" the planned end is the release date; otherwise the
                        // planned start is the company's current date and time. The scheduling
                        // method is Backward in both branches.
                        if (Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_CONFIG", "U_DflSchMtd").Equals("B", StringComparison.InvariantCultureIgnoreCase))
                        {
                            mor.U_SchedulingMtd = API.Documents.ManufacturingOrder.PF_MORSchedulingMthd.Backward;
                            mor.U_PlannedEndDate = releaseDate;
                            mor.U_PlannedEndTime = releaseDate;
                        }
                        else
                        {
                            mor.U_SchedulingMtd = API.Documents.ManufacturingOrder.PF_MORSchedulingMthd.Backward;
                            mor.U_PlannedStartDate = Core.Connection.ConnectionHolder.GetCompanyDateTime();
                            mor.U_PlannedStartTime = Core.Connection.ConnectionHolder.GetCompanyDateTime();
                        }

                        mor.U_BOMCode = API.Tools.ItemUtils.Technology.GetBomCode(string.Empty, Forms.SAP.SalesOrder.SalesOrderForm.Data.ItemCode, Forms.SAP.SalesOrder.SalesOrderForm.Data.Revision);
                        mor.U_Quantity = Forms.SAP.SalesOrder.SalesOrderForm.Data.Quantity;
                        mor.U_Warehouse = Forms.SAP.SalesOrder.SalesOrderForm.Data.WarehouseCode;
                        mor.U_Project = Forms.SAP.SalesOrder.SalesOrderForm.Data.ProjectCode;
                        mor.SalesOrders.U_DocEntry = Forms.SAP.SalesOrder.SalesOrderForm.Data.DocEntry;
                        mor.SalesOrders.U_ItemCode = Forms.SAP.SalesOrder.SalesOrderForm.Data.ItemCode;
                        mor.SalesOrders.U_ItemName = Core.DI.Tools.ItemUtils.GetItemName(string.Empty, Forms.SAP.SalesOrder.SalesOrderForm.Data.ItemCode);
                        mor.SalesOrders.U_Quantity = Forms.SAP.SalesOrder.SalesOrderForm.Data.Quantity;
                        mor.SalesOrders.U_LineNo = Forms.SAP.SalesOrder.SalesOrderForm.Data.LineNum;
                        mor.SalesOrders.U_DocNo = Forms.SAP.SalesOrder.SalesOrderForm.Data.DocNum.ToString();
                        mor.SalesOrders.U_WhsCode = Forms.SAP.SalesOrder.SalesOrderForm.Data.WarehouseCode;
                        if (mor.RecalcRequired())
                        {
                            mor.RecalcFormulas();
                        }
                        // Scheduling with loadToForm fills the order; the user data sources and
                        // the UDO fields are then written back to the order form.
                        new API.Scheduling.ScheduleManager(string.Empty).Schedule(mor, loadToForm: true);
                        (mor as API.Documents.ManufacturingOrder.ManufacturingOrder).FillAllUserDataSource(orderForm);
                        (mor as API.Core.UIUDOBean).LoadToForm(orderForm);
                    }
                }
                catch (Exception exc)
                {
                    Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_SalesOrder_ManufacturingOrderCreationException", exc.Message), true, exc);
                }
                finally
                {
                    orderForm.Freeze(false);
                }
            }
            catch (Exception exc)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_SalesOrder_ManufacturingOrderCreationException", exc.Message);
            }
            finally
            {
                // Reset in finally so this click's static line data is never reused by a later
                // one.
                Forms.SAP.SalesOrder.SalesOrderForm.Data = Forms.SAP.SalesOrder.SalesOrderForm.Empty;
            }
        }

        /// <summary>
        /// Looks up the ORDR DocEntry by Series and DocNum, and returns -1 when no record matches.
        /// </summary>
        private int GetDocEntry(string seriesNum, string docNum)
        {
            var queryManager = new Core.DI.Database.QueryManager();
            queryManager.SimpleTableName = "ORDR";
            queryManager.SetSimpleResultFields("DocEntry");
            queryManager.SetSimpleWhereFields("Series", "DocNum");
            using (var rs = queryManager.ExecuteSimpleParameters(string.Empty, seriesNum, docNum))
            {
                if (rs.RecordCount == 0)
                    return -1;
                return rs.Fields.Item("DocEntry").Value;
            }
        }

        /// <summary>
        /// Serialises the parallel CreateNewMors calls' writes to the shared schedule parameters,
        /// the shared counter and the progress bar.
        /// </summary>
        object _lock = new object();
    }
}
