/*
 * Handles context-menu clicks on form type 139: it removes or protects links between order lines
 * and manufacturing orders, clears custom line fields, refreshes the assigned-orders grid, and
 * builds manufacturing orders for the whole document or for a single row. OnMenuClickBefore stores
 * the form's unique ID in formUid, and OnMenuClickAfter uses that ID to find the same form again
 * before it acts and then clears it. Document-wide creation gathers row data from the matrix or
 * from the DB data sources, reuses quantities already covered by related orders, and builds new
 * orders in parallel under a shared lock. It then schedules them and hands the result to the
 * scheduling results form through that form's static properties.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms.VisualStyles;

using SAPbouiCOM;

using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.Queries;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.ProgressBars;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.API.Queries.TechnologyQueries;
using CylaLia.ProcessForce.API.Scheduling;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.Tools.BulkItemUtils;
using CylaLia.ProcessForce.UI.Forms.Custom.MORScheduleResults;
using CylaLia.ProcessForce.UI.Forms.SAP.SalesOrder;

using _Fs = CylaLia.ProcessForce.UI.Forms.SAP.SalesOrder.SalesOrderForm;
using ItemUtils = CylaLia.ProcessForce.API.Tools.ItemUtils;
using Technology = CylaLia.ProcessForce.API.Tools.ItemUtils.Technology;

namespace CylaLia.ProcessForce.UI.Events.SAP.SalesOrder
{
    /// <summary>
    /// The attribute carries form type 139, which is the same type OnMenuClickAfter requires when
    /// it falls back to the active form.
    /// </summary>
    [EnableEvent("139")]

    internal class SalesOrderContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Starting with an empty formUid means OnMenuClickAfter falls back to the active form
        /// until OnMenuClickBefore has recorded a form.
        /// </summary>
        public SalesOrderContextMenuEventHandler()
        {
            formUid = "";
        }

        /// <summary>
        /// Runs before the platform handles a menu click, and cancels that handling with
        /// SetBubbleEvent(false) where the click must not go through. Menu 1293 is handled
        /// differently on pane 5 and pane 1. Menu 1287 is handled on any pane.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Menu 5890 is ignored here and in OnMenuClickAfter, so formUid is not overwritten by
            // it.
            if (menuEvent.MenuUID == "5890") return;

            // Stored so that OnMenuClickAfter can look up the form by ID instead of relying on
            // whichever form is active at that point.
            formUid = menuEvent.CurrentForm.UniqueID;

            if (menuEvent.MenuUID == "1293")
            {
                // On pane 5 the click acts on the assigned-orders grid (data table asgMorDt), not
                // on the document lines.
                if (menuEvent.CurrentForm.PaneLevel == 5)
                {
                    // RowNo is set by SalesOrderContextMenuInitializer; -1 means no grid row was
                    // picked, so nothing is removed, but the click is still cancelled below.
                    if (SalesOrderContextMenuInitializer.RowNo != -1)
                    {
                        try
                        {
                            var dt = menuEvent.CurrentForm.DataSources.DataTables.Item("asgMorDt");
                            // The grid row gives both keys needed here: the manufacturing order to
                            // edit and the order line whose link must be dropped from it.
                            int morDocEntry = dt.GetValue("morDcECol", SalesOrderContextMenuInitializer.RowNo);
                            int salesOrderDocLine = dt.GetValue("sOrLnNCol", SalesOrderContextMenuInitializer.RowNo);
                            // A result of 0 from GetByKey is treated as a successful load; any
                            // other value shows the retrieve error.
                            var mor = (IManufacturingOrder)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oManufacturingOrder);
                            int result = mor.GetByKey(morDocEntry.ToString());
                            if (result == 0)
                            {
                                int count = mor.SalesOrders.Count;
                                // Finds the first SalesOrders child row whose VisOrder equals the
                                // stored line number and deletes only that row. If no row matches,
                                // Update still runs with no rows removed.
                                for (int i = 0; i < count; i++)
                                {
                                    mor.SalesOrders.SetCurrentLine(i);
                                    if (mor.SalesOrders.VisOrder == salesOrderDocLine)
                                    {
                                        mor.SalesOrders.DelRowAtPos(i);
                                        break;
                                    }
                                }
                                // The grid row is removed only after Update returns 0, so the grid
                                // never shows a link as removed when the database still holds it.
                                result = mor.Update();
                                if (result == 0)
                                {
                                    dt.Rows.Remove(SalesOrderContextMenuInitializer.RowNo);
                                    // Switching to update mode marks the form as changed; add mode
                                    // is left alone because forcing update mode on a new document
                                    // would change how it is saved.
                                    if (menuEvent.CurrentForm.Mode != BoFormMode.fm_ADD_MODE)
                                    {
                                        menuEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                    }
                                }
                                else
                                {
                                    StatusBarTools.DisplayMessage("DORBEFEN_SalesOrder_RemoveManufacturingOrder_CannotUpdateUDOError");
                                }
                            }
                            else
                            {
                                StatusBarTools.DisplayMessage("DORBEFEN_SalesOrder_RemoveManufacturingOrder_CannotRetrieveUDOError");
                            }
                        }
                        catch (Exception ex)
                        {
                            StatusBarTools.DisplayErrorMessage(ex.Message);
                            CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                        }
                        finally
                        {
                            // Runs on success and on failure, so the next click does not reuse the
                            // row index that was just handled.
                            SalesOrderContextMenuInitializer.RowNo = 0;
                        }
                    }
                    // Cancelled on pane 5 in every case, so the platform's own handling of this
                    // menu never runs against the grid.
                    SetBubbleEvent(false);
                }
                else if (menuEvent.CurrentForm.PaneLevel == 1)
                {
                    // On the lines pane, unsaved edits block row deletion, because the check below
                    // reads saved keys from the data sources.
                    if (menuEvent.CurrentForm.Mode == BoFormMode.fm_UPDATE_MODE)
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_SalesOrder_CannotDeleteRowsInUpdateMode");
                        SetBubbleEvent(false);
                    }
                    else if (menuEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
                    {
                        // In OK mode the header's DocEntry and DocNum come from row 0 of the ORDR
                        // data source; Int32.Parse throws on a blank value.
                        int docEntry = Int32.Parse(menuEvent.CurrentForm.DataSources.DBDataSources.Item("ORDR").GetValue("DocEntry", 0).Trim());
                        int docNum = Int32.Parse(menuEvent.CurrentForm.DataSources.DBDataSources.Item("ORDR").GetValue("DocNum", 0).Trim());
                        // RowNo is a one-based matrix row and the RDR1 data source is zero-based,
                        // so matrix row 3 reads data source index 2.
                        int lineNo = Int32.Parse(menuEvent.CurrentForm.DataSources.DBDataSources.Item("RDR1").GetValue("LineNum", SalesOrderContextMenuInitializer.RowNo - 1).Trim());
                        SalesOrderContextMenuInitializer.RowNo = 0;
                        // A line already linked to a manufacturing order may not be removed, so
                        // the click is cancelled with a message; otherwise it goes through.
                        if (this.Exists(docEntry, docNum, lineNo))
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_SalesOrder_CannotRemoveAlreadyAssignedRow");
                            SetBubbleEvent(false);
                        }
                    }
                }
            }
            // Menu 1287 blanks the seven custom line columns listed below on every visited matrix
            // row, then leaves the form in OK mode.
            if (menuEvent.MenuUID == "1287")
            {
                SAPbouiCOM.Form mainForm = menuEvent.CurrentForm;
                // Freezing stops the matrix from redrawing after each cell write; the finally
                // block always unfreezes it.
                mainForm.Freeze(true);
                try
                {
                    var matrix = mainForm.Items.Item("38").Specific as SAPbouiCOM.Matrix;
                    var columns = matrix.Columns;
                    List<string> columnIds = new List<string>();

                    // These custom fields hold document and picking references for a line, so they
                    // are cleared for each row.
                    columnIds.Add("U_DocEntry");
                    columnIds.Add("U_DocNum");
                    columnIds.Add("U_LineNum");
                    columnIds.Add("U_ItemType");
                    columnIds.Add("U_PickLine");
                    columnIds.Add("U_PickType");
                    columnIds.Add("U_PickEntry");

                    foreach (string columnId in columnIds)
                    {
                        var column = columns.Item(columnId);
                        // Editability is saved so the column can be returned to read-only after
                        // its cells are written.
                        bool editable = column.Editable;
                        try
                        {
                            // A column that cannot be made editable is skipped silently; the cell
                            // writes below are still attempted.
                            if (!editable)
                            {
                                column.Editable = true;
                            }
                        }
                        catch { }
                        // Visits matrix rows from 1 up to, but not including, VisualRowCount,
                        // writing an empty string without triggering field validation.
                        for (int i = 1; i < matrix.VisualRowCount; i++)
                        {
                            matrix.SetCellWithoutValidation(i, columnId, "");
                        }
                        if (!editable)
                        {
                            column.Editable = false;
                        }
                    }
                    // The return leaves the method, but the finally block still sets OK mode and
                    // unfreezes the form first.
                    return;
                }
                finally
                {
                    // OK mode is forced even if a cell write threw, so the clearing does not leave
                    // the form marked as changed.
                    mainForm.Mode = BoFormMode.fm_OK_MODE;
                    mainForm.Freeze(false);
                }
            }
        }
        /// <summary>
        /// Asks BaseTechnologyQueries whether the given order line is already assigned to a
        /// manufacturing order, using the first column of the first result row as a count.
        /// </summary>
        bool Exists(int docEntry, int docNum, int lineNo)
        {
            // Non-positive keys throw before any query runs; OnMenuClickBefore lets this exception
            // reach its caller.
            if ((docEntry <= 0) || (docNum <= 0))
            {
                throw new Exception("DocEntry, DocNum and LineNo values must be defined.");
            }
            var result = (new BaseTechnologyQueries()).IsSalesOrderAssignedToManufacturingOrder("", docEntry, docNum, lineNo);
            try
            {
                // An empty result is treated as an error rather than as "not assigned".
                if (result.RecordCount == 0)
                {
                    throw new Exception("Invalid validation result.");
                }
                // A count of 1 or more returns true; 0 or less returns false.
                if (result.Fields.Item(0).Value > 0)
                {
                    return true;
                }
                return false;
            }
            finally
            {
                // The recordset is released on both the return and the throw paths.
                result.CleanMemory();
            }

        }

        /// <summary>
        /// Runs after the platform handled the click. It finds the target form, runs the chosen
        /// action while the form is frozen, and then removes the temporary context entries from
        /// menu 1280.
        /// </summary>
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "5890") return;

            // Records in FormDataHolder that the available-to-promise entry was used on form type
            // 139.
            if (menuEvent.MenuUID.Equals(availableToPromiseMenuId))
            {
                FormDataHolder.SetResource("139", "atp", true);
            }



            SAPbouiCOM.Form frm = null;
            bool isCustomForm = false;
            bool headerOnlyConfirmed = false;
            // A form ID stored by OnMenuClickBefore is looked up first; if the form no longer
            // exists, the exception is swallowed and the active form is used instead.
            if (!string.IsNullOrEmpty(formUid))
            {
                try
                {
                    frm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(formUid);
                    isCustomForm = true;
                }
                catch (Exception ex)
                {

                }
            }

            // The active-form fallback is accepted only when its type is 139; any other form stops
            // the handler with a logged error and a warning.
            if (!isCustomForm)
            {
                frm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                if (!(frm.TypeEx == "139"))
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError("Invalid form type.", true);
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText("Invalid form type.", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                    return;
                }
            }
            // Cleared before any action runs, so a later click cannot pick up this form by
            // mistake.
            formUid = "";
            frm.Freeze(true);
            try
            {
                // The hidden button morBtn1 is made visible only long enough to be clicked, so
                // that its own click handler reloads the data, and then it is hidden again.
                if (menuEvent.MenuUID == "asgnMorC1")
                {
                    CylaLia.Core.UI.Forms.FormDispatcher.ValidateLicence(menuEvent.MenuUID);
                    var itemRefreshData = frm.Items.Item("morBtn1");
                    itemRefreshData.Visible = true;
                    itemRefreshData.Click(SAPbouiCOM.BoCellClickType.ct_Regular);
                    itemRefreshData.Visible = false;
                }
                else if (SalesOrderEventHandler.MatrixRows.ContainsKey(frm.UniqueID))
                {
                    // For any other menu, the cached matrix rows kept for this form by
                    // SalesOrderEventHandler are discarded.
                    SalesOrderEventHandler.MatrixRows.Remove(frm.UniqueID);
                }
                // Creates manufacturing orders for every eligible line of the document and opens
                // the scheduling board with the result.
                if (menuEvent.MenuUID == "morCrtDoc")
                {
                    CylaLia.Core.UI.Forms.FormDispatcher.ValidateLicence(menuEvent.MenuUID);
                    bool isSalesOrderMorByHeaderStatus = false;

                    // The OADP setting U_AprRDRMO, when it equals Y, makes the order's Confirmed
                    // flag decide the creation mode.
                    isSalesOrderMorByHeaderStatus = QueryManager.ExecuteSimpleQuery<string>("", "OADP", "U_AprRDRMO").Equals("Y", StringComparison.CurrentCultureIgnoreCase);

                    bool sOrdrConfChkd = true;
                    if (frm.Mode != BoFormMode.fm_ADD_MODE)
                    {
                        // In OK mode the saved Confirmed flag is read from the ORDR data source;
                        // only the value N counts as not confirmed.
                        if (frm.Mode == BoFormMode.fm_OK_MODE) //get status from db
                        {
                            var confirmed = frm.DataSources.DBDataSources.Item("ORDR").GetValue("Confirmed", 0).Trim();

                            if (confirmed == "N")
                            {
                                sOrdrConfChkd = false;
                            }
                        }
                        else
                        {
                            // In other non-add modes the number in item 8 and the series chosen in
                            // item 88 are used to find the saved DocEntry, and Confirmed is read
                            // from the database.
                            var docEntry = Convert.ToInt32((((SAPbouiCOM.EditText)frm.Items.Item("8").Specific).Value));
                            var series = Convert.ToInt32((((SAPbouiCOM.ComboBox)frm.Items.Item("88").Specific).Selected.Value));

                            var SODocentry = SalesOrderEventHandler.GetSalesOrderDocEntry(docEntry, series);
                            if (isSalesOrderMorByHeaderStatus)
                            {

                                var confirmed = QueryManager.ExecuteSimpleQuery<string>("", "ORDR", "Confirmed", "DocEntry", SODocentry);

                                sOrdrConfChkd = confirmed.Equals("Y", StringComparison.InvariantCultureIgnoreCase);
                            }
                        }
                    }
                    // When the setting is off, the confirmation state is ignored and the order
                    // counts as confirmed.
                    if (!isSalesOrderMorByHeaderStatus)
                    {
                        sOrdrConfChkd = true;
                    }
                    // Example: OK mode, setting Y and Confirmed N give false, so SemiCreationAdd
                    // is used. A confirmed order in update mode uses SemiCreation. Add mode always
                    // uses SemiCreationAdd.
                    CreateManufacturingOrdersForDocument(frm, sOrdrConfChkd == false || frm.Mode == BoFormMode.fm_ADD_MODE ? CylaLia.ProcessForce.Tools.Schedule.Mode.SemiCreationAdd : CylaLia.ProcessForce.Tools.Schedule.Mode.SemiCreation);
                }
                if (menuEvent.MenuUID == "morCrtId")
                {
                    // Per-row creation works from the static row data held by SalesOrderForm, not
                    // from this form's data sources.
                    CreateManufacturingOrderForRowOld(menuEvent);
                }
                // After these menus, the assigned-orders grid is rebuilt from the database for the
                // currently shown document number and series.
                if (menuEvent.MenuUID == "1288" ||
                    menuEvent.MenuUID == "1289" ||
                    menuEvent.MenuUID == "1290" ||
                    menuEvent.MenuUID == "1291" ||
                    menuEvent.MenuUID == "1304")
                {
                    try
                    {
                        var docEntry = Convert.ToInt32((((SAPbouiCOM.EditText)frm.Items.Item("8").Specific).Value));
                        var series = Convert.ToInt32((((SAPbouiCOM.ComboBox)frm.Items.Item("88").Specific).Selected.Value));
                        var orderDocEntry = SalesOrderEventHandler.GetSalesOrderDocEntry(docEntry, series);
                        var dt = frm.DataSources.DataTables.Item("asgMorDt");
                        // GetSalesOrderDocEntry returns -1 when the document is not found, and the
                        // grid is then emptied.
                        if (orderDocEntry != -1)
                        {
                            var list = SalesOrderEventHandler.GetAssignedManufacturingOrders(orderDocEntry);
                            if (list.Count > 0)
                            {
                                dt.Rows.Clear();
                                // Rows are added in one call before the values are written, so
                                // that index i matches list entry i.
                                dt.Rows.Add(list.Count);

                                for (int i = 0; i < list.Count; i++)
                                {
                                    // rowNoCol numbers the grid rows from 1.
                                    dt.SetValue("rowNoCol", i, i + 1);
                                    dt.SetValue("morDcECol", i, list[i].DocEntry);
                                    dt.SetValue("morDcNCol", i, list[i].DocNum);
                                    dt.SetValue("sOrLnNCol", i, list[i].LineNo);
                                    dt.SetValue("sOrLnCol", i, list[i].SalesOrderLineNumber + 1);
                                    dt.SetValue("morItCCol", i, list[i].ItemCode);
                                    dt.SetValue("morItDCol", i, list[i].ItemName);
                                    dt.SetValue("morStatCol", i, ProcessForce.Tools.DbTranslation.MORStatusTrans.GetTranslatedStatus(list[i].MORStatus));
                                    dt.SetValue("morPQtyCol", i, list[i].MORPlannedQuantity);
                                    dt.SetValue("morReqDCol", i, list[i].MORRequiredDate);

                                }
                            }
                            else
                            {
                                dt.Rows.Clear();
                            }
                        }
                        else
                        {
                            dt.Rows.Clear();
                        }
                    }
                    catch (Exception ex)
                    {
                        // A refresh failure is reported on the status bar, and the grid keeps
                        // whatever it held before the failure.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_SalesOrder_DataCouldNotBeRefreshedError", ex.Message);
                    }
                }
                // The entries asgnMorC1, morCrtId and DORBEFEN_PickOrder under menu 1280 are
                // removed whenever this point is reached, so they are not still there on the next
                // right-click.
                var menu = CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("1280");
                if (menu.SubMenus.Exists("asgnMorC1"))
                {
                    menu.SubMenus.RemoveEx("asgnMorC1");
                }
                if (menu.SubMenus.Exists("morCrtId"))
                {
                    menu.SubMenus.RemoveEx("morCrtId");
                }
                if (menu.SubMenus.Exists("DORBEFEN_PickOrder"))
                {
                    menu.SubMenus.RemoveEx("DORBEFEN_PickOrder");
                }
            }
            finally
            {
                // Unfreezes the form even if an action above threw.
                frm.Freeze(false);
            }
        }
        /// <summary>
        /// Builds one RowData for each matrix row that has an item code, reading from the cells so
        /// that unsaved edits are included. Database keys are filled in only when the form is not
        /// in add mode.
        /// </summary>
        List<RowData> GetFromMatrix(SAPbouiCOM.Form frm)
        {
            var rowDataList = new List<RowData>();
            SAPbouiCOM.Matrix itemsMatrix = frm.Items.Item("38").Specific as SAPbouiCOM.Matrix;
            var rDR1 = frm.DataSources.DBDataSources.Item("RDR1");
            // Matrix rows are one-based; row i corresponds to data source index i - 1.
            for (int i = 1; i < itemsMatrix.RowCount; i++)
            {
                // A row counts as saved when the form is not in add mode and the RDR1 data source
                // has at least i - 1 rows.
                var existsInDb = frm.Mode != BoFormMode.fm_ADD_MODE && !((rDR1.Size) < i - 1);

                var docEntry = 0;
                var lineNum = 0;
                var docNum = 0;

                if (existsInDb)
                {
                    try
                    {
                        // If a key fails to convert, it stays 0, and the row is still collected.
                        docEntry = Convert.ToInt32(rDR1.GetValue("DocEntry", i - 1));
                    }
                    catch (Exception ex)
                    {
                    }
                    try
                    {
                        lineNum = Convert.ToInt32(rDR1.GetValue("LineNum", i - 1));
                    }
                    catch (Exception ex)
                    {
                    }
                    try
                    {
                        docNum = Convert.ToInt32(frm.DataSources.DBDataSources.Item("ORDR").GetValue("DocNum", 0));
                    }
                    catch (Exception ex)
                    {
                    }
                }



                // Rows with a blank item code are skipped, so empty lines do not produce orders.
                var itemCode = (itemsMatrix.GetCellSpecific("1", i) as SAPbouiCOM.EditText).Value.Trim();
                if (!String.IsNullOrEmpty(itemCode))
                {
                    // The quantity text is parsed with invariant culture, so a value such as 12.5
                    // is read the same way on any regional setting.
                    var doubleQty = Convert.ToDouble((itemsMatrix.GetCellSpecific("10002117", i) as SAPbouiCOM.EditText).Value.Trim(), System.Globalization.CultureInfo.InvariantCulture);

                    var whsCode = (itemsMatrix.GetCellSpecific("24", i) as SAPbouiCOM.EditText).Value.Trim();
                    var revision = (itemsMatrix.GetCellSpecific("U_Revision", i) as SAPbouiCOM.EditText).Value.Trim();
                    var str = (itemsMatrix.GetCellSpecific("25", i) as SAPbouiCOM.EditText).Value.Trim();
                    var orderNo = (itemsMatrix.GetCellSpecific("2004", i) as SAPbouiCOM.EditText).Value.Trim();
                    // The date in column 25 is parsed as yyyyMMdd. A blank value becomes
                    // DateTime.MinValue, which CreateNewMors later rejects with a
                    // missing-delivery-date error.
                    var date = string.IsNullOrEmpty(str) ? DateTime.MinValue : DateTime.ParseExact(str, "yyyyMMdd", null);
                    var str2 = (itemsMatrix.GetCellSpecific("25", i) as SAPbouiCOM.EditText).Value.Trim();
                    var timestr = (itemsMatrix.GetCellSpecific("U_DelTime", i) as SAPbouiCOM.EditText).Value.Trim();

                    var recDatestr = (itemsMatrix.GetCellSpecific("U_RecDate", i) as SAPbouiCOM.EditText).Value.Trim();
                    var recTimestr = (itemsMatrix.GetCellSpecific("U_RecTime", i) as SAPbouiCOM.EditText).Value.Trim();

                    // The delivery date and time are combined from column 25 and the U_DelTime
                    // column; the received date and time are combined the same way.
                    var deliveryDateTime = DateAndTimeConversionsToolClass.ConvertDateAndTimeStringsToDateTimeObject(str2, timestr);

                    var recDateTime = DateAndTimeConversionsToolClass.ConvertDateAndTimeStringsToDateTimeObject(recDatestr, recTimestr);

                    var cardCode = (frm.Items.Item("4").Specific as SAPbouiCOM.EditText).Value;
                    // The internal lead time is looked up for each row using the header card code
                    // from item 4 and the row's item, revision, warehouse and delivery date and
                    // time.
                    var leadTime = Query.SchedulingQueries.GetValueOfInternalLeadTime("", cardCode, itemCode, revision, whsCode, deliveryDateTime, false);
                    var projectCode = (itemsMatrix.GetCellSpecific("31", i) as SAPbouiCOM.EditText).Value.Trim();
                    if (!String.IsNullOrEmpty(itemCode))
                        rowDataList.Add(new RowData(itemCode, doubleQty, whsCode, revision, date, docEntry, lineNum, docNum, projectCode, orderNo, deliveryDateTime, recDateTime, leadTime));
                }
            }
            return rowDataList;
        }
        /// <summary>
        /// Builds the same RowData list from the saved RDR1 data source; it is used when the form
        /// is in OK mode and nothing is unsaved.
        /// </summary>
        List<RowData> GetFromDBdatasource(SAPbouiCOM.Form form)
        {
            var ordr = form.DataSources.DBDataSources.Item("ORDR");
            var rdr1 = form.DataSources.DBDataSources.Item("RDR1");

            var rowDataList = new List<RowData>();
            for (int i = 0; i < rdr1.Size; i++)
            {
                // DocNum comes from row 0 of the header data source and is read again on every
                // iteration.
                var docNum = Convert.ToInt32(ordr.GetValue("DocNum", 0).Trim());
                var itemCode = rdr1.GetValue("ItemCode", i).TrimEnd();
                if (!String.IsNullOrEmpty(itemCode))
                {
                    // InvQty is parsed with invariant culture as the line quantity.
                    var doubleQty = Convert.ToDouble((rdr1.GetValue("InvQty", i)), System.Globalization.CultureInfo.InvariantCulture);
                    var whsCode = rdr1.GetValue("WhsCode", i).TrimEnd();
                    var revision = rdr1.GetValue("U_Revision", i).TrimEnd();

                    // ShipDate must be a valid yyyyMMdd string; a blank value makes ParseExact
                    // throw, which ends the whole creation in the caller's catch block.
                    var date = DateTime.ParseExact(rdr1.GetValue("ShipDate", i).Trim(), "yyyyMMdd", null);
                    var docEntry = Convert.ToInt32(rdr1.GetValue("DocEntry", i).Trim());
                    var lineNum = Convert.ToInt32(rdr1.GetValue("LineNum", i).Trim());
                    var projectCode = rdr1.GetValue("Project", i).Trim();
                    // The OcrCode column is stored as the order number of the row.
                    string orderNo = rdr1.GetValue("OcrCode", i).Trim();

                    var str2 = rdr1.GetValue("ShipDate", i).Trim();
                    var timestr = rdr1.GetValue("U_DelTime", i).Trim();

                    var recDatestr = rdr1.GetValue("U_RecDate", i).Trim();
                    var recTimestr = rdr1.GetValue("U_RecTime", i).Trim();

                    var deliveryDateTime = DateAndTimeConversionsToolClass.ConvertDateAndTimeStringsToDateTimeObject(str2, timestr);
                    var recDateTime = DateAndTimeConversionsToolClass.ConvertDateAndTimeStringsToDateTimeObject(recDatestr, recTimestr);

                    var cardCode = (form.Items.Item("4").Specific as SAPbouiCOM.EditText).Value;
                    var leadTime = Query.SchedulingQueries.GetValueOfInternalLeadTime("", cardCode, itemCode, revision, whsCode, deliveryDateTime, false);

                    if (!String.IsNullOrEmpty(itemCode))
                        rowDataList.Add(new RowData(itemCode, doubleQty, whsCode, revision, date, docEntry, lineNum, docNum, projectCode, orderNo, deliveryDateTime, recDateTime, leadTime));

                }
            }
            return rowDataList;
        }
        /// <summary>
        /// Collects the lines, works out the quantity still to cover for each one, builds new
        /// orders in parallel, schedules them, and then shows them together with the related
        /// existing orders on the scheduling board.
        /// </summary>
        void CreateManufacturingOrdersForDocument(SAPbouiCOM.Form form, CylaLia.ProcessForce.Tools.Schedule.Mode mode = ProcessForce.Tools.Schedule.Mode.SemiCreationAdd)
        {
            var lst = new List<RowData>();
            // Outside OK mode, the matrix is read so that unsaved edits are included; in OK mode,
            // the saved data sources are used.
            if (form.Mode != BoFormMode.fm_OK_MODE)
                lst = GetFromMatrix(form);
            else
                lst = GetFromDBdatasource(form);
            var bp = form.DataSources.DBDataSources.Item("ORDR").GetValue("CardCode", 0).ToString().Trim();
            // The card code from the header is passed in; a priority of 0 later leaves each new
            // order's own priority unchanged.
            var priorityToBeSet = GetDefaultPriorityForCurrentBusinnesPartner(bp);

            // parameters holds the newly built orders that will be scheduled. existingMorsCollect
            // holds related existing orders that are only shown next to the results.
            var parameters = new MultiScheduleParameters(string.Empty);
            var existingMorsCollect = new MultiScheduleParameters(string.Empty);

            // The bar has lst.Count + 2 steps: one at the start, one for each line, one before
            // scheduling and one before the board opens.
            ProgressBarManager pbManager = new ProgressBarManager(ConnectionHolder.Application, "DORBEFEN_CreateSchedulingReport", lst.Count + 2);
            // When the OADP setting U_MatPhMO is not Y, lines whose item and revision are flagged
            // U_MatPhantom = Y are skipped entirely.
            bool isCreatePhantomMOs = QueryManager.ExecuteSimpleQuery<string>("", "OADP", "U_MatPhMO").Equals("Y", StringComparison.InvariantCultureIgnoreCase);
            try
            {
                pbManager.SetText($"{1}/{lst.Count + 2}");
                pbManager.NextPosition();
                List<Tuple<string, RowData>> tuples = new List<Tuple<string, RowData>>();
                var progressIndex = 0;
                foreach (var item in lst)
                {
                    string bomCode;

                    if (!isCreatePhantomMOs)
                    {
                        var morPhantomFlag = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_IDT1", "U_MatPhantom", new string[] { "U_ParentItemCode", "U_Code" }, new object[] { item.ItemCode, item.Revision });
                        var ignorePhantomBom = morPhantomFlag == "Y";
                        if (ignorePhantomBom)
                        {
                            continue;
                        }
                    }


                    // A line whose item and revision have no BOM code gets no order.
                    bomCode = Technology.GetBomCode("", item.ItemCode, item.Revision);

                    if (!String.IsNullOrEmpty(bomCode))
                    {

                        List<Int32> Mors = new List<Int32>();

                        // Related orders are those already linked to this order line, plus every
                        // order reached through their relations, all gathered into Mors.
                        using (var rec = Query.TechnologyQueries.GetRelatedMorToSalesOrder("", item.DocEntry, item.ItemCode, item.Revision, item.LineNum))
                        {
                            for (int i = 0; i < rec.RecordCount; i++)
                            {
                                int firstMorDocEntry = Convert.ToInt32(rec.Fields.Item(0).Value);
                                Mors.Add(firstMorDocEntry);
                                IManufacturingOrder mor = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oManufacturingOrder) as IManufacturingOrder;
                                mor.GetByKey(firstMorDocEntry.ToString());
                                (mor as ManufacturingOrder).GetListOfMorsWithRelationsToCurrentMor(firstMorDocEntry, ref Mors);
                                rec.MoveNext();
                            }
                        }
                        if (Mors.Count > 0)
                        {
                            double qtyExisted = 0;
                            foreach (var morDocEntry in Mors)
                            {
                                IManufacturingOrder mor = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oManufacturingOrder) as IManufacturingOrder;
                                mor.GetByKey(morDocEntry.ToString());
                                (mor as ManufacturingOrder).Create = false;

                                //existing mors calc
                                int selectedMorDocEntry = 0;
                                int masterDocEntry = 0;
                                int levelCounted = 0;
                                // levelCounted is filled by the tree walk, and the first order
                                // found in the extended relations tree is a candidate master.
                                int nextMorDocEntry = (mor as ManufacturingOrder).GetFirstMorDocEntryInExtendedRelationsTree(mor.DocEntry, ref levelCounted, true);

                                if (mor.U_ParentMorDocEntry > 0)
                                {
                                    selectedMorDocEntry = Technology.GetFirstMor("", mor.U_ParentMorDocEntry);
                                }

                                // The tree's first order becomes the master when the parent leads
                                // to no order, when the parent leads back to this same order, or
                                // when the walk went more than one level deep; otherwise this
                                // order is its own master.
                                if (selectedMorDocEntry == 0 || selectedMorDocEntry == mor.DocEntry || levelCounted > 1)
                                {
                                    masterDocEntry = nextMorDocEntry;
                                }
                                else
                                {
                                    masterDocEntry = mor.DocEntry;
                                }
                                (mor as ManufacturingOrder).CalculateScheduleResultAdditionalFields();
                                // If the master has child orders, those children are shown instead
                                // of the order itself; an order without children is shown alone.
                                var children = Technology.GetChildMors("", masterDocEntry);

                                if (children.Count > 0)
                                {
                                    foreach (var child in children)
                                    {
                                        IManufacturingOrder childOrder = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oManufacturingOrder) as IManufacturingOrder;
                                        childOrder.GetByKey(child.ToString());
                                        (childOrder as ManufacturingOrder).Create = false;
                                        (childOrder as ManufacturingOrder).CalculateScheduleResultAdditionalFields();
                                        // Orders the collection already contains are not added
                                        // again, because several related orders can share one
                                        // master.
                                        if (!existingMorsCollect.InputList.Contains(childOrder))
                                            existingMorsCollect.Add(childOrder);
                                    }
                                }
                                else
                                {
                                    if (!existingMorsCollect.InputList.Contains(mor))
                                        existingMorsCollect.Add(mor);
                                }
                                // Every related order's quantity counts toward what the line
                                // already has, whether or not it was added to the display list.
                                qtyExisted += mor.U_Quantity;
                            }

                            // Example: a line for 100 with related orders totalling 60 is kept
                            // with ExistedQuantity 60, and 40 more is ordered. With related orders
                            // totalling 100 or more, the line is dropped.
                            if ((item.Quantity - qtyExisted) > 0)
                            {
                                item.ExistedQuantity = qtyExisted;
                                tuples.Add(new Tuple<string, RowData>(bomCode, item));
                            }

                            // Lines with related orders move the bar here; lines without related
                            // orders move it inside CreateNewMors.
                            pbManager.NextPosition();
                            pbManager.SetText($"{++progressIndex}/{lst.Count + 2}");
                        }
                        else
                            tuples.Add(new Tuple<string, RowData>(bomCode, item));

                    }
                }

                // All needed BOMs are loaded in one bulk call instead of one call per order.
                var mors = BulkUdoConverter.GetBulkObjects<string, IBillOfMaterial>("", ObjectTypes.oBillOfMaterials, tuples.Select(p => p.Item1));
                System.Collections.Concurrent.ConcurrentDictionary<string, IBillOfMaterial> ReferencesDictionary = new System.Collections.Concurrent.ConcurrentDictionary<string, IBillOfMaterial>();
                // TryAdd keeps the first BOM for each code, so duplicate codes from several lines
                // do not throw.
                mors.ForEach(p => { ReferencesDictionary.TryAdd(p.Code, p); });


                // U_DflSchMtd equal to B selects backward scheduling; U_UseDflSchMtdInSchBoard
                // equal to Y lets that choice set each new order's scheduling method.
                bool SchDirBwrd = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_CONFIG", "U_DflSchMtd").Equals("B", StringComparison.InvariantCultureIgnoreCase);
                bool SetSchDir = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_CONFIG", "U_UseDflSchMtdInSchBoard").Equals("Y", StringComparison.InvariantCultureIgnoreCase);

                // Lines are processed concurrently. CreateNewMors takes _lock before it touches
                // the shared list or the progress counter.
                Parallel.ForEach(tuples, (line) =>
                {
                    CreateNewMors(lst, priorityToBeSet, parameters, pbManager, ref progressIndex, ReferencesDictionary, SchDirBwrd, SetSchDir, line);
                });

                pbManager.NextPosition();
                pbManager.SetText($"{(lst.Count + 1)}/{(lst.Count + 2)}");

                var manager = new ScheduleManager(string.Empty);

                // Parent links and lower-level children are set up only after every new order is
                // in the list.
                parameters.UpdateParents();
                parameters.CreateLowerlevelChildren();
                // Each new order gets a fresh GUID key before scheduling.
                foreach (var item in parameters.InputList)
                {
                    (item as ManufacturingOrder).Key = System.Guid.NewGuid().ToString();
                }

                // Only the new orders are scheduled; the existing ones are appended to the results
                // afterwards.
                var result = manager.Schedule(parameters);

                existingMorsCollect.UpdateParents();
                existingMorsCollect.CreateLowerlevelChildren();
                existingMorsCollect.SortMor();
                result.Results.AddRange(existingMorsCollect.InputList);

                pbManager.NextPosition();
                // These static properties are read by the results form when it loads, so they must
                // be set before the form is dispatched.
                MORScheduleResultsForm.Title = Translation.GetTranslatedMessage("DORBEFEN_SchedulingBoard");
                MORScheduleResultsForm.Mode = mode;
                MORScheduleResultsForm.ResultsToLoad = result;
                MORScheduleResultsForm.ScheduleMode = "B";
                MORScheduleResultsForm.isAddRowsButtonVisible = false;
            }
            catch (Exception ex)
            {
                // Parallel.ForEach wraps exceptions from CreateNewMors in an AggregateException,
                // so the inner message is shown when there is one.
                if (ex.InnerException != null)
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.InnerException.Message, true, ex.InnerException);
                else
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                // After an error the board is not opened and the parent form ID is not set.
                return;
            }
            finally
            {
                // The progress bar is stopped and disposed on both success and failure.
                pbManager.Stop();
                pbManager.Dispose();
            }
            // Tells the results form which form it was opened from.
            MORScheduleResultsForm.ParentOrderRecomendationForm = form.UniqueID;
            MORScheduleResultsForm.FromSalesOrder = true;
            CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_MORSEMRESH").LoadForm();
        }

        /// <summary>
        /// Guards the shared order list and the progress counter while CreateNewMors runs on
        /// several threads at once.
        /// </summary>
        object _lock = new object();
        /// <summary>
        /// Builds new orders for one line with its BOM code and adds them, with their sub-orders,
        /// to parameters. Called concurrently from Parallel.ForEach.
        /// </summary>
        void CreateNewMors(List<RowData> lst, int priorityToBeSet, MultiScheduleParameters parameters, ProgressBarManager pbManager, ref int i, ConcurrentDictionary<string, IBillOfMaterial> ReferencesDictionary, bool SchDirBwrd, bool SetSchDir, Tuple<string, RowData> line)
        {
            var bomCode = line.Item1;
            RowData item = line.Item2;

            // A line without a real ship date throws, which ends the whole run through the
            // caller's catch block.
            if (item.ShipDate == DateTime.MinValue || item.ShipDate == DateTime.MaxValue)
            {
                throw new Exception(Translation.GetTranslatedMessage("DORBEFEN_CreateMorFromSORDeliveryDateIsMissingForItem", item.ItemCode));
            }

            // Only the remaining quantity is requested; one order is built for each quantity
            // returned.
            var list = Technology.GetSubChildQty("", item.ItemCode, item.Quantity - item.ExistedQuantity);
            foreach (var qty in list)
            {
                var mor = (ManufacturingOrder)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oManufacturingOrder);
                // The shared dictionary gives each order the BOMs that were already loaded.
                mor.ReferenceDictionary = ReferencesDictionary;
                mor.Create = true;
                mor.U_BOMCode = bomCode;
                mor.U_Quantity = qty;
                mor.U_Warehouse = item.WarehouseCode;
                mor.U_Project = item.ProjectCode;
                // A priority of 0 from the card code is treated as "no default".
                if (priorityToBeSet != 0)
                {
                    mor.U_Priority = priorityToBeSet;
                }
                mor.U_SchedulingMtd = PF_MORSchedulingMthd.Backward;



                mor.OriginalDeliveryDateTime = item.DeliveryDateTime;
                mor.DeliveryDateTime = item.DeliveryDateTime;

                mor.InternalLeadTime = item.InternalLeadTime;

                // Example: delivery on the 10th at 16:00 with a lead time of two days gives a
                // required date of the 8th at 16:00. A MinValue delivery date is kept as it is.
                DateTime requiredDateTime;
                if (mor.DeliveryDateTime.Value == DateTime.MinValue)
                {
                    requiredDateTime = mor.DeliveryDateTime.Value;
                }
                else
                {
                    requiredDateTime = mor.DeliveryDateTime.Value - mor.InternalLeadTime.Value;
                }
                mor.U_RequiredDate = requiredDateTime;
                mor.U_RequiredTime = requiredDateTime;



                // Backward scheduling ends at the required date; otherwise the order starts at the
                // company's current date and time.
                if (SchDirBwrd)
                {
                    mor.U_PlannedEndDate = requiredDateTime;
                    mor.U_PlannedEndTime = requiredDateTime;
                }
                else
                {
                    mor.U_PlannedStartDate = ConnectionHolder.GetCompanyDateTime("");
                    mor.U_PlannedStartTime = ConnectionHolder.GetCompanyDateTime("");
                }
                // Without U_UseDflSchMtdInSchBoard, the method stays Backward even when the
                // planned start was set above.
                if (SetSchDir)
                {
                    mor.U_SchedulingMtd = SchDirBwrd ? PF_MORSchedulingMthd.Backward : PF_MORSchedulingMthd.Forward;
                }
                else
                {
                    mor.U_SchedulingMtd = PF_MORSchedulingMthd.Backward;
                }

                // Links the new order to its order line with the same keys that the
                // assigned-orders grid shows.
                mor.SalesOrders.U_DocEntry = item.DocEntry;
                mor.SalesOrders.U_ItemCode = item.ItemCode;
                mor.SalesOrders.U_ItemName = Core.DI.Tools.ItemUtils.GetItemName("", item.ItemCode);
                mor.SalesOrders.U_Quantity = qty;
                mor.SalesOrders.U_LineNo = item.LineNum;
                mor.SalesOrders.U_DocNo = item.DocNum.ToString();
                mor.SalesOrders.U_WhsCode = item.WarehouseCode;
                // Formulas are recalculated only when the order reports that it needs it.
                if (mor.RecalcRequired())
                {
                    mor.RecalcFormulas();
                }
                // The sub-orders are built before the lock is taken, so that the slow work runs in
                // parallel.
                var subMors = mor.GetMorListForSemiProductInternal(true, false, 1d);
                // List<T> is not thread-safe, so the adds are serialized.
                lock (_lock)
                {
                    parameters.InputList.Add((IManufacturingOrder)mor);
                    parameters.InputList.AddRange(subMors);
                }
                // Runs outside the lock because each sub-order belongs to this thread only.
                foreach (var subMor in subMors)
                {
                    (subMor as ManufacturingOrder).CalculateScheduleResultAdditionalFields();
                }
            }
            // The counter i refers to the caller's progressIndex and is incremented under the
            // lock, so that concurrent lines do not lose counts.
            lock (_lock)
            {
                pbManager.NextPosition();
                pbManager.SetText($"{++i}/{(lst.Count + 2)}");
            }
        }
        /// <summary>
        /// Reads U_DfltPrty from OCRD for the given card code.
        /// </summary>
        int GetDefaultPriorityForCurrentBusinnesPartner(string businessPartnerName)
        {
            var priorityStr = "";
            var qm = new QueryManager();
            qm.SimpleTableName = "OCRD";
            qm.SetSimpleWhereFields("CardCode");
            qm.SetSimpleResultFields("U_DfltPrty");
            using (var recordSet = qm.ExecuteSimpleParameters("", businessPartnerName))
            {
                priorityStr = recordSet.Fields.Item(0).Value.ToString();
            }
            // Int32.Parse throws on a blank or non-numeric value.
            return Int32.Parse(priorityStr);
        }
        /// <summary>
        /// Passes the call on to the three-argument overload; orderInterval is not passed along.
        /// </summary>
        List<double> GetQuantitiesToCreate(double Qty, double MaxQty, double MinQty, double orderInterval)
        {
            return GetQuantitiesToCreate(Qty, MaxQty, MinQty);
        }
        /// <summary>
        /// Splits a quantity into lot sizes using the minimum and maximum; a value of 0 means that
        /// limit is not set.
        /// </summary>
        List<double> GetQuantitiesToCreate(double Qty, double MaxQty, double MinQty)
        {

            var result = new List<double>();

            // With neither limit set, the whole quantity is one lot.
            if (MaxQty == 0 && MinQty == 0)
            {
                result.Add(Qty);
                return result;
            }
            // With only a minimum, the quantity is raised to it: Qty 5 with MinQty 10 gives [10].
            if (MinQty != 0 && MaxQty == 0)//MinQ specified, MaxQty not specified
            {
                if (Qty > MinQty)
                {
                    result.Add(Qty);
                    return result;
                }
                else
                {
                    result.Add(MinQty);
                    return result;
                }
            }
            else
            {
                // Below the minimum the quantity is raised to it; up to the maximum it is kept as
                // it is; above the maximum it is split into lots.
                if (Qty < MinQty)
                {
                    result.Add(MinQty);
                    return result;
                }
                else if (Qty <= MaxQty)
                {
                    result.Add(Qty);
                    return result;
                }
                else
                {
                    result.Add(MaxQty);
                    // Example: Qty 250, MaxQty 100, MinQty 20 gives 100, then 100, then 50, so
                    // [100, 100, 50].
                    result.AddRange(GetQuantitiesToCreate((Qty - MaxQty), MaxQty, MinQty));
                    return result;
                }
            }
        }
        /// <summary>
        /// Reads the item's minimum, maximum and multiple order quantities through
        /// ItemUtils.GetMinMaxQty.
        /// </summary>
        void GetMinMaxOrderQty(RowData item, ref double minOrderQty, ref double maxOrderQty, ref double ordrMultiQty)
        {
            ItemUtils.GetMinMaxQty("", item.ItemCode, ref minOrderQty, ref maxOrderQty, ref ordrMultiQty);
        }
        /// <summary>
        /// Opens the manufacturing order form and fills it with one order built from the row data
        /// held statically on SalesOrderForm. That data is cleared when the method ends.
        /// </summary>
        static void CreateManufacturingOrderForRowOld(PMenuEvent menuEvent)
        {
            try
            {

                IManufacturingOrder manufacturingOrder = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oManufacturingOrder) as IManufacturingOrder;
                // The form is dispatched before anything is checked, so it stays open even if
                // filling fails.
                var frm = FormDispatcher.Dispatch("DORBEFEN_6").LoadForm();
                try
                {
                    frm.Freeze(true);
                    // The order is filled only when the dispatched form has the type
                    // DORBEFEN_ManufacOrd.
                    if (frm.TypeEx == "DORBEFEN_ManufacOrd")
                    {
                        (manufacturingOrder as UIUDOBean).LoadFromForm(frm);
                        manufacturingOrder.RecalculateManufacturingTimes = true;
                        var itemCardCode = (menuEvent.CurrentForm.Items.Item("4").Specific as SAPbouiCOM.EditText);
                        // The required date is the row's delivery date and time minus the internal
                        // lead time for the card code from item 4 of the calling form.
                        var leadTime = Query.SchedulingQueries.GetValueOfInternalLeadTime("", itemCardCode.Value, _Fs.Data.ItemCode, _Fs.Data.Revision, _Fs.Data.WarehouseCode, _Fs.Data.DeliveryDateTime, false);
                        var deliveryDate = _Fs.Data.DeliveryDateTime - leadTime;
                        manufacturingOrder.U_RequiredDate = deliveryDate;
                        manufacturingOrder.U_RequiredTime = deliveryDate;
                        // Config value B sets the planned end to the required date; otherwise the
                        // planned start is the company's current date and time.
                        if (QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_CONFIG", "U_DflSchMtd").Equals("B", StringComparison.InvariantCultureIgnoreCase))
                        {
                            manufacturingOrder.U_SchedulingMtd = PF_MORSchedulingMthd.Backward;
                            manufacturingOrder.U_PlannedEndDate = deliveryDate;
                            manufacturingOrder.U_PlannedEndTime = deliveryDate;
                        }
                        else
                        {
                            manufacturingOrder.U_SchedulingMtd = PF_MORSchedulingMthd.Backward;
                            manufacturingOrder.U_PlannedStartDate = ConnectionHolder.GetCompanyDateTime("");
                            manufacturingOrder.U_PlannedStartTime = ConnectionHolder.GetCompanyDateTime("");
                        }

                        manufacturingOrder.U_BOMCode = Technology.GetBomCode("", _Fs.Data.ItemCode, _Fs.Data.Revision);
                        manufacturingOrder.U_Quantity = _Fs.Data.Quantity;
                        manufacturingOrder.U_Warehouse = _Fs.Data.WarehouseCode;
                        manufacturingOrder.U_Project = _Fs.Data.ProjectCode;
                        manufacturingOrder.SalesOrders.U_DocEntry = _Fs.Data.DocEntry;
                        manufacturingOrder.SalesOrders.U_ItemCode = _Fs.Data.ItemCode;
                        manufacturingOrder.SalesOrders.U_ItemName = Core.DI.Tools.ItemUtils.GetItemName("", _Fs.Data.ItemCode);
                        manufacturingOrder.SalesOrders.U_Quantity = _Fs.Data.Quantity;
                        manufacturingOrder.SalesOrders.U_LineNo = _Fs.Data.LineNum;
                        manufacturingOrder.SalesOrders.U_DocNo = _Fs.Data.DocNum.ToString();
                        manufacturingOrder.SalesOrders.U_WhsCode = _Fs.Data.WarehouseCode;
                        if (manufacturingOrder.RecalcRequired())
                        {
                            manufacturingOrder.RecalcFormulas();
                        }
                        // The order is scheduled before it is written back, so the form shows the
                        // scheduled times.
                        var scheduleManager = new ScheduleManager("");
                        scheduleManager.Schedule(manufacturingOrder, true, true);

                        (manufacturingOrder as ManufacturingOrder).FillAllUserDataSource(frm);
                        (manufacturingOrder as UIUDOBean).LoadToForm(frm);
                    }
                }
                catch (Exception ex)
                {
                    // Errors while filling the form are logged and shown, and the form is still
                    // unfrozen.
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(Translation.GetTranslatedMessage("DORBEFEN_SalesOrder_ManufacturingOrderCreationException", ex.Message), true, ex);
                }
                finally
                {
                    frm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                // Catches failures in creating the order or dispatching the form.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_SalesOrder_ManufacturingOrderCreationException", ex.Message);
            }
            finally
            {
                // Resetting the shared row data stops a later click from reusing this row.
                _Fs.Data = _Fs.Empty;
            }
        }


        /// <summary>
        /// Looks up the DocEntry of the ORDR document with the given series and number.
        /// </summary>
        int GetDocEntry(string seriesNum, string docNum)
        {
            var manager = new QueryManager();
            manager.SimpleTableName = "ORDR";
            manager.SetSimpleResultFields("DocEntry");
            manager.SetSimpleWhereFields("Series", "DocNum");
            using (var result = manager.ExecuteSimpleParameters("", seriesNum, docNum))
            {
                if (result.RecordCount == 0)
                {
                    // -1 means no document matched.
                    return -1;
                }
                return (int)result.Fields.Item("DocEntry").Value;
            }
        }

    }
}
