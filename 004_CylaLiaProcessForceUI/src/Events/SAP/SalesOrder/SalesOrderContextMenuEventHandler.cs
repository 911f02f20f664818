/*
 * Handles context-menu clicks on form type 139. Before a click it does three things: it stops row
 * removal on pane 5 and replaces it with unlinking an assigned manufacturing order, it blocks
 * removal of lines already assigned to manufacturing orders, and on menu 1287 it blanks seven user
 * columns in matrix 38. After a click it runs the custom entries that assign or create
 * manufacturing orders, reloads the assigned-orders data table after navigation menus, and opens a
 * plugin map for the selected line. OnMenuClickBefore stores the form UID for OnMenuClickAfter,
 * and both read the row held in SalesOrderContextMenuInitializer.RowNo. Document-wide creation
 * builds RowData lines, merges them with related existing orders, schedules the new ones and hands
 * the results to MORScheduleResultsForm through static properties.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.API.Queries.TechnologyQueries;
using CylaLia.ProcessForce.API.Scheduling;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Diagnostics;
using CylaLia.ProcessForce.Tools.DbTranslation;
using CylaLia.ProcessForce.Tools.Schedule;
using CylaLia.ProcessForce.UI.Forms.SAP.SalesOrder;
using CylaLia.ProcessForce.UI.Forms.Custom.MORScheduleResults;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using MenuEvent = CylaLia.Core.UI.Events.PMenuEvent;
using Form = SAPbouiCOM.Form;
using SchedulingQueries = CylaLia.ProcessForce.API.Queries.Query.SchedulingQueries;
using TechnologyQueries = CylaLia.ProcessForce.API.Queries.Query.TechnologyQueries;

namespace CylaLia.ProcessForce.UI.Events.SAP.SalesOrder
{
    [EnableEvent("139")]
    partial class SalesOrderContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Starts with no stored form UID, so OnMenuClickAfter uses the active form until
        /// OnMenuClickBefore stores a UID. Also creates the _lock object once for this handler
        /// instance.
        /// </summary>
        public SalesOrderContextMenuEventHandler()
        {
            formUid = "";

            _lock = new object();
        }

        /// <summary>
        /// Menu 5890 returns before formUid is touched, so an earlier stored UID stays in place for
        /// that menu. Every other menu stores the current form's UID first, so OnMenuClickAfter can
        /// find the same form even if another form becomes active.
        /// </summary>
        public override void OnMenuClickBefore(ref MenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "5890")
                return;

            formUid = menuEvent.CurrentForm.UniqueID;

            // On pane level 5, menu 1293 unlinks a manufacturing order from the assigned-orders
            // grid instead of running the default action. On pane level 1, it refuses to remove a
            // line that is already assigned.
            if (menuEvent.MenuUID == "1293")
            {
                if (menuEvent.CurrentForm.PaneLevel == 5)
                {
                    // A RowNo of -1 means no grid row is selected. Nothing is unlinked in that
                    // case, but the event is still cancelled below.
                    if (SalesOrderContextMenuInitializer.RowNo != -1)
                    {
                        try
                        {
                            // The asgMorDt data table is indexed from zero, so RowNo is used here
                            // without adjustment. The pane-1 branch below subtracts one because it
                            // indexes RDR1 from a matrix row number.
                            var dt = menuEvent.CurrentForm.DataSources.DataTables.Item("asgMorDt");
                            int docEntry = dt.GetValue("morDcECol", SalesOrderContextMenuInitializer.RowNo);
                            int lineNo = dt.GetValue("sOrLnNCol", SalesOrderContextMenuInitializer.RowNo);
                            // A fresh manufacturing order document is loaded by the DocEntry shown
                            // in the grid. A GetByKey result of 0 is treated as success, and any
                            // other value goes to the "cannot retrieve" message.
                            IManufacturingOrder mor = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ManufacturingOrder);
                            if (mor.GetByKey(docEntry.ToString()) == 0)
                            {
                                // Finds the first sales-order link line whose VisOrder equals the
                                // grid's stored line number and deletes it. If no line matches,
                                // Update still runs with the lines left as they were.
                                for (int i = 0; i < mor.SalesOrders.Count; i++)
                                {
                                    mor.SalesOrders.SetCurrentLine(i);
                                    if (mor.SalesOrders.VisOrder == lineNo)
                                    {
                                        mor.SalesOrders.DelRowAtPos(i);
                                        break;
                                    }
                                }
                                // The grid row is removed only after the database update succeeds,
                                // so the grid never loses a row that is still linked. The form is
                                // then marked as modified, except in add mode, which has to stay
                                // add mode.
                                if (mor.Update() == 0)
                                {
                                    dt.Rows.Remove(SalesOrderContextMenuInitializer.RowNo);
                                    if (menuEvent.CurrentForm.Mode != BoFormMode.fm_ADD_MODE)
                                        menuEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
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
                            // Any failure is shown on the status bar and registered instead of
                            // being thrown, so the menu event still completes.
                            StatusBarTools.DisplayErrorMessage(ex.Message);
                            ExceptionHandler.RegisterError(ex.Message, true, ex);
                        }
                        finally
                        {
                            // RowNo is reset to 0 whether or not the removal worked, so a later
                            // click does not act on the same row again.
                            SalesOrderContextMenuInitializer.RowNo = 0;
                        }
                    }
                    // Runs whether or not a row was selected. On pane 5, passing false to
                    // SetBubbleEvent keeps menu 1293 from going on to its standard processing.
                    SetBubbleEvent(false);
                }
                else if (menuEvent.CurrentForm.PaneLevel == 1)
                {
                    // Only forms in update or OK mode are checked. In any other mode, including
                    // add mode, removal continues without the assignment check.
                    if (menuEvent.CurrentForm.Mode==BoFormMode.fm_UPDATE_MODE||menuEvent.CurrentForm.Mode==BoFormMode.fm_OK_MODE)
                    {
                        // The header keys come from row 0 of the ORDR data source. int.Parse
                        // throws on a blank or non-numeric value.
                        int docEntry = int.Parse(menuEvent.CurrentForm.DataSources.DBDataSources.Item("ORDR").GetValue("DocEntry", 0).Trim());
                        int docNum = int.Parse(menuEvent.CurrentForm.DataSources.DBDataSources.Item("ORDR").GetValue("DocNum", 0).Trim());
                        // RowNo is a one-based matrix row, so RowNo - 1 gives the RDR1 offset. For
                        // example, RowNo 3 reads LineNum at offset 2. RowNo is cleared straight
                        // after reading, before the check runs.
                        int lineNum = int.Parse(menuEvent.CurrentForm.DataSources.DBDataSources.Item("RDR1").GetValue("LineNum", SalesOrderContextMenuInitializer.RowNo - 1).Trim());
                        SalesOrderContextMenuInitializer.RowNo = 0;
                        // When Exists reports an assignment, the user gets a message and the
                        // removal is cancelled. Exists itself throws if DocEntry or DocNum is not
                        // positive.
                        if (Exists(docEntry, docNum, lineNum))
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_SalesOrder_CannotRemoveAlreadyAssignedRow");
                            SetBubbleEvent(false);
                        }
                    }
                }
            }

            // Menu 1287 blanks the listed user columns on the matrix rows. The form is frozen so
            // that the many cell writes are not redrawn one by one.
            if (menuEvent.MenuUID == "1287")
            {
                Form selectedForm = menuEvent.CurrentForm;
                selectedForm.Freeze(true);

                try
                {
                    SAPbouiCOM.Matrix matrix = menuEvent.CurrentForm.Items.Item("38").Specific;

                    var columns = matrix.Columns;

                    var columns_to_clear = new List<string> {
                            "U_DocEntry",
                            "U_DocNum",
                            "U_LineNum",
                            "U_ItemType",
                            "U_PickLine",
                            "U_PickType",
                            "U_PickEntry"
                        };

                    foreach (var columnName in columns_to_clear)
                    {
                        var column = columns.Item(columnName);

                        // The column's original editability is saved so it can be restored after
                        // the cells are written. A failure while making the column editable is
                        // ignored, and the cells are still written without validation.
                        var column_editable = column.Editable;

                        try
                        {
                            if (!column_editable)
                            {
                                column.Editable = true;
                            }
                        }
                        catch { }

                        // Rows start at 1 and stop before VisualRowCount. With a VisualRowCount of
                        // 4, for example, rows 1, 2 and 3 are cleared.
                        for (int rowIdx = 1; rowIdx < matrix.VisualRowCount; rowIdx++)
                        {
                            matrix.SetCellWithoutValidation(rowIdx, columnName, "");
                        }

                        // Puts back the read-only state only for columns that were read-only
                        // before.
                        if (!column_editable)
                        {
                            column.Editable = false;
                        }
                    }
                }
                finally
                {
                    // Runs even if clearing throws: the form is set to OK mode and unfrozen, so it
                    // is never left frozen.
                    selectedForm.Mode = BoFormMode.fm_OK_MODE;
                    selectedForm.Freeze(false);
                }
            }
        }

        /// <summary>
        /// Asks IsSalesOrderAssignedToManufacturingOrder whether the document line is linked and
        /// reads the first field of the first record as a count; a value above 0 means the line is
        /// assigned. DocEntry and DocNum must be positive, but lineNo is not checked. An empty
        /// recordset raises an exception. The recordset's memory is released in the finally block
        /// on every path.
        /// </summary>
        private bool Exists(int docEntry, int docNum, int lineNo)
        {
            if (docEntry <= 0 || docNum <= 0)
                throw new Exception("DocEntry, DocNum and LineNo values must be defined.");

            var query = new BaseTechnologyQueries();
            CTRecordset result = query.IsSalesOrderAssignedToManufacturingOrder("", docEntry, docNum, lineNo);
            try
            {
                if (result.RecordCount == 0)
                    throw new Exception("Invalid validation result.");

                if (result.Fields.Item(0).Value > 0)
                    return true;
                else
                    return false;
            }
            finally
            {
                result.CleanMemory();
            }
        }

        /// <summary>
        /// Menu 5890 is ignored here as well. The available-to-promise menu sets the "atp" resource
        /// flag for form type 139 and then continues through the rest of the method like any other
        /// menu.
        /// </summary>
        public override void OnMenuClickAfter(ref MenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "5890")
                return;

            if (menuEvent.MenuUID.Equals(availableToPromiseMenuId))
            {
                FormDataHolder.SetResource("139", "atp", true);
            }

            Form frm = null;
            var formLoaded = false;
            bool onSeperatedOrdersTab = false;
            // Tries the form UID stored before the click first, and ignores any lookup failure. If
            // that fails, it falls back to the active form, and only a form of type 139 is
            // accepted. For any other type the error is registered, a warning is shown, and the
            // method returns before freezing anything.
            if (!string.IsNullOrEmpty(formUid))
            {
                try
                {
                    frm = Core.Connection.ConnectionHolder.Application.Forms.Item(formUid);
                    formLoaded = true;
                }
                catch (Exception) { }
            }
            if (!formLoaded)
            {
                frm = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                if (frm.TypeEx != "139")
                {
                    ExceptionHandler.RegisterError("Invalid form type.", true);
                    Core.Connection.ConnectionHolder.Application.StatusBar.SetText("Invalid form type.", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                    return;
                }
            }
            // Clears the stored UID so the next event cannot reuse it. The form stays frozen until
            // the finally block at the end.
            formUid = "";
            frm.Freeze(true);

            try
            {

                // After a licence check, assign-order runs by clicking the morBtn1 button. The
                // button is visible only for the duration of that click.
                if (menuEvent.MenuUID == "asgnMorC1")
                {
                    FormDispatcher.ValidateLicence(menuEvent.MenuUID);
                    var btn = frm.Items.Item("morBtn1");
                    btn.Visible = true;
                    btn.Click(BoCellClickType.ct_Regular);
                    btn.Visible = false;
                }
                else
                {
                    // For every other menu, this form's cached entry in
                    // SalesOrderEventHandler.MatrixRows is dropped.
                    if (SalesOrderEventHandler.MatrixRows.ContainsKey(frm.UniqueID))
                    {
                        SalesOrderEventHandler.MatrixRows.Remove(frm.UniqueID);
                    }
                }

                // Picks the scheduling-board mode. The flag in OADP U_AprRDRMO turns on the
                // confirmation check. In OK mode, a header Confirmed value of "N" means no
                // modification. In other non-add modes, Confirmed is read from the database using
                // the DocEntry found from DocNum (item 8) and series (item 88).
                if (menuEvent.MenuUID == "morCrtDoc")
                {
                    FormDispatcher.ValidateLicence(menuEvent.MenuUID);
                    onSeperatedOrdersTab = QueryManager.ExecuteSimpleQuery<string>(String.Empty, "OADP", "U_AprRDRMO").Equals("Y", StringComparison.CurrentCultureIgnoreCase);
                    var shouldCreateMor = true;
                    if (frm.Mode != BoFormMode.fm_ADD_MODE)
                    {
                        if (frm.Mode == BoFormMode.fm_OK_MODE)
                        {
                            if ((frm.DataSources.DBDataSources.Item("ORDR").GetValue("Confirmed", 0).Trim()) == "N")
                                shouldCreateMor = false;
                        }
                        else
                        {
                            int docNum = Convert.ToInt32((frm.Items.Item("8").Specific as SAPbouiCOM.EditText).Value);
                            int docSeries = Convert.ToInt32((frm.Items.Item("88").Specific as SAPbouiCOM.ComboBox).Selected.Value);
                            int docEntry = SalesOrderEventHandler.GetSalesOrderDocEntry(docNum, docSeries);
                            if (onSeperatedOrdersTab)
                            {
                                shouldCreateMor = QueryManager.ExecuteSimpleQuery<string>(String.Empty, "ORDR", "Confirmed", "DocEntry", docEntry).Equals("Y", StringComparison.InvariantCultureIgnoreCase);
                            }
                        }

                    }

                    // When the OADP flag is off, any result of the confirmation checks is
                    // discarded and modification mode is used, except in add mode.
                    if (!onSeperatedOrdersTab)
                        shouldCreateMor = true;

                    // Add mode or an unconfirmed order gives SemiCreationAdd, and anything else
                    // gives SemiCreationModification. Example: flag on, OK mode, Confirmed "N", so
                    // shouldCreateMor is false and SemiCreationAdd is used.
                    CreateManufacturingOrdersForDocument(frm, (frm.Mode == BoFormMode.fm_ADD_MODE || !shouldCreateMor) ? Tools.Schedule.Mode.SemiCreationAdd : Tools.Schedule.Mode.SemiCreationModification);
                }

                if (menuEvent.MenuUID == "morCrtId")
                {
                    CreateManufacturingOrderForRowOld(menuEvent);
                }

                // After these menus, the assigned-orders table is rebuilt from the database for
                // the document now shown. GetSalesOrderDocEntry returns -1 when no document
                // matches, and then the table is simply emptied.
                if (menuEvent.MenuUID == "1288" || menuEvent.MenuUID == "1289" || menuEvent.MenuUID == "1290" || menuEvent.MenuUID == "1291" || menuEvent.MenuUID == "1304")
                {
                    try
                    {
                        int docNum = Convert.ToInt32((frm.Items.Item("8").Specific as SAPbouiCOM.EditText).Value);
                        int docSeries = Convert.ToInt32((frm.Items.Item("88").Specific as SAPbouiCOM.ComboBox).Selected.Value);
                        int docEntry = SalesOrderEventHandler.GetSalesOrderDocEntry(docNum, docSeries);
                        var dt = frm.DataSources.DataTables.Item("asgMorDt");
                        if (docEntry != -1)
                        {
                            var mors = SalesOrderEventHandler.GetAssignedManufacturingOrders(docEntry);
                            if (mors.Count > 0)
                            {
                                dt.Rows.Clear();
                                dt.Rows.Add(mors.Count);
                                for (int i = 0; i < mors.Count; i++)
                                {
                                    dt.SetValue("rowNoCol", i, i + 1);
                                    dt.SetValue("morDcECol", i, mors[i].DocEntry);
                                    dt.SetValue("morDcNCol", i, mors[i].DocNum);
                                    dt.SetValue("sOrLnNCol", i, mors[i].LineNo);
                                    dt.SetValue("sOrLnCol", i, mors[i].SalesOrderLineNumber + 1);
                                    dt.SetValue("morItCCol", i, mors[i].ItemCode);
                                    dt.SetValue("morItDCol", i, mors[i].ItemName);
                                    dt.SetValue("morStatCol", i, MORStatusTrans.GetTranslatedStatus(mors[i].MORStatus));
                                    dt.SetValue("morPQtyCol", i, mors[i].MORPlannedQuantity);
                                    dt.SetValue("morReqDCol", i, mors[i].MORRequiredDate);
                                    dt.SetValue("morFMRPCol", i, mors[i].IsViaMRP);
                                }
                            }
                            else
                                dt.Rows.Clear();
                        }
                        else
                            dt.Rows.Clear();
                    }
                    catch (Exception ex)
                    {
                        // A refresh failure only shows a status message; the rest of the
                        // after-click handling still runs.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_SalesOrder_DataCouldNotBeRefreshedError", ex.Message);
                    }
                }

                // Opens the map plugin form for one line, but only when a row is selected (RowNo
                // above 0) and the document exists. RowNo - 1 gives the RDR1 offset. RowNo is not
                // reset on this path.
                if (menuEvent.MenuUID == "shwMRLM")
                {
                    Items items = menuEvent.CurrentForm.Items;
                    Item docNumItem = items.Item("8");
                    var docNumField = docNumItem.Specific as SAPbouiCOM.EditText;

                    Item docSeriesItem = items.Item("88");
                    var docSeriesCB = docSeriesItem.Specific as SAPbouiCOM.ComboBox;
                    try
                    {
                        int docNum = Convert.ToInt32(docNumField.Value);
                        int docSeries = Convert.ToInt32(docSeriesCB.Selected.Value);
                        int docEntry = SalesOrderEventHandler.GetSalesOrderDocEntry(docNum, docSeries);
                        if (SalesOrderContextMenuInitializer.RowNo > 0 && docEntry > 0)
                        {
                            int lineNum = int.Parse(menuEvent.CurrentForm.DataSources.DBDataSources.Item("RDR1").GetValue("LineNum", SalesOrderContextMenuInitializer.RowNo - 1).Trim());

                            FormOpener.OpenAppEnginePluginForm("DORBEFEN_PPF_MAP", new Dictionary<string, string>() {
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
                        // The COM wrappers fetched above are released whether or not the form was
                        // opened.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(docSeriesCB, docSeriesItem, docNumField, docNumItem, items);
                    }
                }

                // Runs for every menu that gets this far. It removes the three dynamic entries
                // from menu 1280 if they are present, so they do not stay in the menu after this
                // click.
                MenuItem dataMenu = Core.Connection.ConnectionHolder.Application.Menus.Item("1280");
                if (dataMenu.SubMenus.Exists("asgnMorC1"))
                    dataMenu.SubMenus.RemoveEx("asgnMorC1");
                if (dataMenu.SubMenus.Exists("morCrtId"))
                    dataMenu.SubMenus.RemoveEx("morCrtId");
                if (dataMenu.SubMenus.Exists("DORBEFEN_PickOrder"))
                    dataMenu.SubMenus.RemoveEx("DORBEFEN_PickOrder");
            }
            finally
            {
                // Unfreezes the form on every path, including after an exception.
                frm.Freeze(false);
            }
        }

        /// <summary>
        /// Reads order lines from the matrix, so unsaved edits are included. Rows run from 1 to
        /// RowCount - 1. In add mode, or when RDR1 holds fewer than i - 1 rows, DocEntry, DocNum
        /// and LineNum stay 0. Parse failures are ignored and also leave 0. Rows with an empty item
        /// code are skipped.
        /// </summary>
        private List<RowData> GetFromMatrix(Form frm)
        {
            List<RowData> lst = new List<RowData>();

            var matrix = frm.Items.Item("38").Specific as Matrix;
            var dataSource = frm.DataSources.DBDataSources.Item("RDR1");
            var headerDataSource = frm.DataSources.DBDataSources.Item("ORDR");

            for (int i = 1; i < matrix.RowCount; i++)
            {
                bool isRowInDBDataSource = !(frm.Mode == BoFormMode.fm_ADD_MODE || dataSource.Size < i - 1);
                int DocNum = 0;
                int DocEntry = 0;
                int LineNum = 0;

                if (isRowInDBDataSource)
                {
                    try
                    {
                        DocEntry = Convert.ToInt32(dataSource.GetValue("DocEntry", i - 1));
                        DocNum = Convert.ToInt32(headerDataSource.GetValue("DocNum", 0));
                    }
                    catch { }
                    try
                    {
                        LineNum = Convert.ToInt32(dataSource.GetValue("LineNum", i - 1));
                    }
                    catch { }
                }
                var itemCode = (matrix.GetCellSpecific("1", i) as SAPbouiCOM.EditText).Value.Trim();
                if (!string.IsNullOrEmpty(itemCode))
                {
                    // The quantity text is parsed with the invariant culture, so it has to use a
                    // dot as the decimal separator.
                    var qty = Convert.ToDouble((matrix.GetCellSpecific("10002117", i) as SAPbouiCOM.EditText).Value.Trim(), System.Globalization.CultureInfo.InvariantCulture);
                    var wh = (matrix.GetCellSpecific("24", i) as SAPbouiCOM.EditText).Value.Trim();
                    var revision = (matrix.GetCellSpecific("U_Revision", i) as SAPbouiCOM.EditText).Value.Trim();
                    var deliveryDateString = (matrix.GetCellSpecific("25", i) as SAPbouiCOM.EditText).Value.Trim();
                    var plantCode = (matrix.GetCellSpecific("2004", i) as SAPbouiCOM.EditText).Value.Trim();
                    // A blank delivery date becomes DateTime.MinValue. Any other value has to
                    // match yyyyMMdd exactly, or ParseExact throws.
                    DateTime deliveryDate = string.IsNullOrEmpty(deliveryDateString) ? DateTime.MinValue : DateTime.ParseExact(deliveryDateString, "yyyyMMdd", null);
                    var shipDate = (matrix.GetCellSpecific("25", i) as SAPbouiCOM.EditText).Value.Trim();
                    var shipTime = (matrix.GetCellSpecific("U_DelTime", i) as SAPbouiCOM.EditText).Value.Trim();
                    var recDate = (matrix.GetCellSpecific("U_RecDate", i) as SAPbouiCOM.EditText).Value.Trim();
                    var recTime = (matrix.GetCellSpecific("U_RecTime", i) as SAPbouiCOM.EditText).Value.Trim();

                    // Date and time strings are combined into one DateTime for each of shipping
                    // and receipt. Column 25 is used both as the plain delivery date and as the
                    // ship date.
                    var deliveryDateTime = Core.UI.Tools.DateAndTimeConversionsToolClass.ConvertDateAndTimeStringsToDateTimeObject(shipDate, shipTime);
                    var receiptDateTime = Core.UI.Tools.DateAndTimeConversionsToolClass.ConvertDateAndTimeStringsToDateTimeObject(recDate, recTime);

                    var businessPartner = frm.Items.Item("4").Specific as EditText;
                    // The internal lead time is looked up per line from the business partner code
                    // in item 4, the item, revision, warehouse and the combined delivery time.
                    var internalLeadTime = SchedulingQueries.GetValueOfInternalLeadTime(String.Empty, businessPartner.Value, itemCode, revision, wh, deliveryDateTime, false, false);

                    var projectCode = (matrix.GetCellSpecific("31", i) as SAPbouiCOM.EditText).Value.Trim();

                    if (!string.IsNullOrEmpty(itemCode))
                    {
                        lst.Add(new RowData(itemCode, qty, wh, revision, deliveryDate, DocEntry, LineNum, DocNum, projectCode, plantCode, deliveryDateTime, receiptDateTime, internalLeadTime));
                    }
                }
            }
            return lst;
        }

        /// <summary>
        /// Reads saved order lines straight from the RDR1 data source, starting at offset 0, and
        /// skips lines without an item code. DocNum comes from the header. The header's ShipToCode
        /// goes only to the lead-time query, while each RowData keeps its line's own OcrCode.
        /// </summary>
        private List<RowData> GetFromDBdatasource(Form form)
        {

            var rdrTable = form.DataSources.DBDataSources.Item("ORDR");
            var rdrDetail = form.DataSources.DBDataSources.Item("RDR1");
            List<RowData> lst = new List<RowData>();
            int DocNum = Convert.ToInt32(rdrTable.GetValue("DocNum", 0).Trim());
            string plantCode = rdrTable.GetValue("ShipToCode", 0).Trim();

            for (int i = 0; i < rdrDetail.Size; i++)
            {
                var itemCode = rdrDetail.GetValue("ItemCode", i).TrimEnd();
                if (!string.IsNullOrEmpty(itemCode))
                {
                    var qty = Convert.ToDouble(rdrDetail.GetValue("InvQty", i), System.Globalization.CultureInfo.InvariantCulture);
                    var wh = rdrDetail.GetValue("WhsCode", i).TrimEnd();
                    var revision = rdrDetail.GetValue("U_Revision", i).TrimEnd();
                    // ShipDate must be in yyyyMMdd form; ParseExact throws on an empty or
                    // differently formatted value, which aborts the whole read.
                    var deliveryDate = DateTime.ParseExact(rdrDetail.GetValue("ShipDate", i).Trim(), "yyyyMMdd", null);
                    var docEntry = Convert.ToInt32(rdrDetail.GetValue("DocEntry", i).Trim());
                    var lineNo = Convert.ToInt32(rdrDetail.GetValue("LineNum", i).Trim());
                    var projectCode = rdrDetail.GetValue("Project", i).Trim();
                    var plantCodeLine = rdrDetail.GetValue("OcrCode", i).Trim();

                    var shipDate = rdrDetail.GetValue("ShipDate", i).Trim();
                    var shipTime = rdrDetail.GetValue("U_DelTime", i).Trim();

                    var recDate = rdrDetail.GetValue("U_RecDate", i).Trim();
                    var recTime = rdrDetail.GetValue("U_RecTime", i).Trim();

                    var deliveryDateTime = Core.UI.Tools.DateAndTimeConversionsToolClass.ConvertDateAndTimeStringsToDateTimeObject(shipDate, shipTime);
                    var receiptDateTime = Core.UI.Tools.DateAndTimeConversionsToolClass.ConvertDateAndTimeStringsToDateTimeObject(recDate, recTime);

                    var businessPartner = form.Items.Item("4").Specific as EditText;
                    // Uses the lead-time overload that takes the header's ShipToCode as an extra
                    // argument before the business partner.
                    var internalLeadTime = SchedulingQueries.GetValueOfInternalLeadTime(String.Empty, plantCode, businessPartner.Value, itemCode, revision, wh, deliveryDateTime, false, false);

                    if (!string.IsNullOrEmpty(itemCode))
                    {
                        lst.Add(new RowData(itemCode, qty, wh, revision, deliveryDate, docEntry, lineNo, DocNum, projectCode, plantCodeLine, deliveryDateTime, receiptDateTime, internalLeadTime));
                    }
                }
            }
            return lst;
        }

        /// <summary>
        /// Outside OK mode the lines come from the matrix, so unsaved edits count; in OK mode they
        /// come from the data sources. The header CardCode is passed on as businessPartnerName.
        /// </summary>
        private void CreateManufacturingOrdersForDocument(Form form, Tools.Schedule.Mode mode = Tools.Schedule.Mode.SemiCreationAdd)
        {
            List<RowData> lst = new List<RowData>();
            if (form.Mode != BoFormMode.fm_OK_MODE)
                lst = GetFromMatrix(form);
            else
                lst = GetFromDBdatasource(form);

            string businessPartnerName = form.DataSources.DBDataSources.Item("ORDR").GetValue("CardCode", 0).ToString().Trim();

            CreateManufacturingOrdersForDocument_logic(form.UniqueID, businessPartnerName, lst, mode);
        }

        /// <summary>
        /// Builds the schedule for a list of lines. parameters collects newly created orders and
        /// ass collects existing related orders. The progress bar has lst.Count + 2 steps: one at
        /// setup, one per line, and one after creation. On success, static properties are set on
        /// MORScheduleResultsForm and the board is loaded. On failure, the error is registered and
        /// the board is not opened.
        /// </summary>
        internal void CreateManufacturingOrdersForDocument_logic(String ParentFormUID, String businessPartnerName, List<RowData> lst, Tools.Schedule.Mode mode = Tools.Schedule.Mode.SemiCreationAdd)
        {
            // When a debug session is active, the inputs are recorded as a debug action before any
            // work starts.
            if (CylaLia.Core.Diagnostics.DiagnosticManager.IsDebugSessionActive(""))
            {
                CylaLia.Core.Diagnostics.DiagnosticManager.GetDebugSession("")
                    .Actions.Add(SalesOrderOpenSchedulingDiagnosticAction.PrepareDebugAction(ParentFormUID, businessPartnerName, lst, mode));
            }

            int priorityToBeSet = GetDefaultPriorityForCurrentBusinnesPartner(businessPartnerName);

            MultiScheduleParameters parameters = new MultiScheduleParameters(String.Empty);
            var ass = new MultiScheduleParameters(String.Empty);
            var pbManager = new Core.UI.ProgressBars.ProgressBarManager(Core.Connection.ConnectionHolder.Application, "DORBEFEN_CreateSchedulingReport", lst.Count + 2);

            // When OADP U_MatPhMO is not "Y", lines whose item and revision are marked as material
            // phantoms in @DORBEFEN_IDT1 are skipped with a message. When it is "Y", this check is
            // skipped.
            var materialPhantomsDisabled = QueryManager.ExecuteSimpleQuery<string>(String.Empty, "OADP", "U_MatPhMO").Equals("Y", StringComparison.InvariantCultureIgnoreCase);

            try
            {
                pbManager.SetText($"{1}/{lst.Count + 2}");
                pbManager.NextPosition();
                ManufacturingOrderProductionDataLoadingProvider provider = new ManufacturingOrderProductionDataLoadingProvider(String.Empty);
                var linesForCreation = new List<Tuple<String, RowData>>();
                int i = 0;
                foreach (RowData item in lst)
                {
                    if (!materialPhantomsDisabled)
                    {
                        if (QueryManager.ExecuteSimpleQuery<string>(String.Empty, "@DORBEFEN_IDT1", "U_MatPhantom", new[] { "U_ParentItemCode", "U_Code" }, new Object[] { item.ItemCode, item.Revision }) == "Y")
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_SalesOrder_ManufacturingOrderCreationForMaterialPhantomDisabled", item.ItemCode);
                            continue;
                        }
                    }
                    // Lines whose item and revision have no BOM code get no further handling: they
                    // are not queued and not matched to existing orders.
                    var bom = ItemUtils.Technology.GetBomCode(string.Empty, item.ItemCode, item.Revision);

                    if (!string.IsNullOrEmpty(bom))
                    {
                        List<int> subs = new List<int>();
                        // Collects the DocEntries of manufacturing orders already linked to this
                        // line. For each one, GetListOfMorsWithRelationsToCurrentMor appends
                        // further related orders to the same subs list.
                        using (var sons = TechnologyQueries.GetRelatedMorToSalesOrder(String.Empty, item.DocEntry, item.ItemCode, item.Revision, item.LineNum))
                        {
                            for (int j = 0; j < sons.RecordCount; j++)
                            {
                                int tmp = sons.Fields.Item(0).Value;
                                subs.Add(tmp);
                                IManufacturingOrder v = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ManufacturingOrder);
                                v.GetByKey(tmp.ToString());
                                (v as ManufacturingOrder).GetListOfMorsWithRelationsToCurrentMor(tmp, ref subs);
                                sons.MoveNext();
                            }
                        }

                        if (subs.Count > 0)
                        {
                            double existingQuantity = 0;
                            foreach (var morde in subs)
                            {
                                // An order already in ass only adds its quantity. It is not
                                // reloaded or added again.
                                if (ass.InputList.Any(x => x.DocEntry == morde))
                                {
                                    var tmp = ass.InputList.FirstOrDefault(x => x.DocEntry == morde);
                                    existingQuantity += tmp.U_Quantity;
                                    continue;
                                }

                                IManufacturingOrder mor = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ManufacturingOrder);
                                mor.GetByKey(morde.ToString());
                                (mor as ManufacturingOrder).Create = false;

                                var parent = 0;
                                int cnt = 0;
                                // Decides which tree root to expand. The container is the first
                                // order in the extended relations tree, and cnt counts along the
                                // way. If there is no parent order, the parent resolves to itself,
                                // or cnt is above 1, the container is used; otherwise the order's
                                // own DocEntry is used.
                                int container = (mor as ManufacturingOrder).GetFirstMorDocEntryInExtendedRelationsTree(mor.DocEntry, ref cnt, true);

                                if (mor.U_ParentMorDocEntry > 0)
                                    parent = ItemUtils.Technology.GetFirstMor(String.Empty, mor.U_ParentMorDocEntry);

                                if (parent == 0 || parent == mor.DocEntry || cnt > 1)
                                    parent = container;
                                else
                                    parent = mor.DocEntry;

                                (mor as ManufacturingOrder).CalculateScheduleResultAdditionalFields();
                                // If the chosen root has child orders, each child not yet in ass
                                // is loaded and added. If it has none, the order itself is added.
                                var innerSubs = ItemUtils.Technology.GetChildMors(string.Empty, parent);
                                if (innerSubs.Count > 0)
                                {
                                    foreach (var innerMor in innerSubs)
                                    {
                                        if (!ass.InputList.Any(x => x.DocEntry == innerMor))
                                        {
                                            IManufacturingOrder mor2 = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ManufacturingOrder);
                                            mor2.GetByKey(innerMor.ToString());
                                            (mor2 as ManufacturingOrder).Create = false;
                                            (mor2 as ManufacturingOrder).CalculateScheduleResultAdditionalFields();
                                            ass.Add(mor2);
                                        }
                                    }
                                }
                                else
                                {
                                    ass.Add(mor);
                                }
                                // Each related order's quantity counts toward what the line
                                // already has.
                                existingQuantity += mor.U_Quantity;
                            }
                            // Only a shortfall is queued. For example, a line of 100 with 60
                            // already ordered is queued with ExistedQuantity 60, while a line of
                            // 100 with 100 already ordered gets nothing new. This path moves the
                            // progress bar itself and skips the plain queueing below.
                            if (item.Quantity - existingQuantity > 0)
                            {
                                item.ExistedQuantity = existingQuantity;
                                linesForCreation.Add(new Tuple<string, RowData>(bom, item));
                            }
                            pbManager.NextPosition();
                            pbManager.SetText($"{++i}/{lst.Count + 2}");
                            continue;
                        }
                        // Lines with a BOM and no related orders are queued for creation in full.
                        linesForCreation.Add(new Tuple<String, RowData>(bom, item));

                    }
                }

                // Each distinct item's BOM tree is loaded once, in parallel. The additional item
                // data is loaded only after all the trees are in place.
                Parallel.ForEach(linesForCreation.Select(x => x.Item2.ItemCode).Distinct(), line =>
                {
                    provider.AddBomsTreeToReferenceDictionary(line);
                });

                provider.LoadAdditionalItemsData();

                // The provider's scheduling method decides whether the new orders are scheduled
                // backward, and SetSchDir comes from the configuration flag.
                bool SchDirBwrd = provider.SchedulingMethod == PF_MORSchedulingMthd.SchedulingMthd_Backward;

                // Set CB Scheduling Method from config to SB
                bool SetSchDir = QueryManager.ExecuteSimpleQuery<string>(String.Empty, "@DORBEFEN_CONFIG", "U_UseDflSchMtdInSchBoard").Equals("Y", StringComparison.InvariantCultureIgnoreCase);

                // Each queued line goes to CreateNewMors in parallel. All calls share lst,
                // parameters, pbManager, the provider and the counter i, which is passed by
                // reference.
                Parallel.ForEach(linesForCreation, (line) => { CreateNewMors(lst, priorityToBeSet, parameters, pbManager, ref i, provider, SchDirBwrd, SetSchDir, line); });
                pbManager.NextPosition();
                pbManager.SetText($"{lst.Count + 1}/{lst.Count + 2}");

                var aux = new ScheduleManager(String.Empty);

                // The existing orders' parent and child links are completed first. Then the new
                // orders are appended, and only entries with DocNum 0 are passed on for
                // scheduling.
                ass.UpdateParents();
                ass.CreateLowerlevelChildren();


                ass.InputList.AddRange(parameters.InputList);
                parameters.InputList = ass.InputList.Where(p => p.DocNum == 0).ToList();

                aux.UpdateLevelsAndInitialDates = false;
                // Levels and initial dates are not updated during this scheduling run.
                ScheduleResults cal = aux.Schedule(parameters);

                ass.SortMor();
                // The results shown are replaced with the full sorted list, so the board lists
                // existing orders together with the newly scheduled ones.
                cal.Results = ass.InputList;

                pbManager.NextPosition();

                // The results form reads this configuration from static properties, so they must
                // be set before the form is dispatched below.
                MORScheduleResultsForm.Title = Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_SchedulingBoard");
                MORScheduleResultsForm.Mode = mode;
                MORScheduleResultsForm.ResultsToLoad = cal;
                MORScheduleResultsForm.ScheduleMode = "B";
                MORScheduleResultsForm.isAddRowsButtonVisible = false;
                MORScheduleResultsForm.LockSemiQuantity = true;
            }
            catch (Exception ex)
            {
                // Parallel.ForEach wraps failures in an AggregateException, so the inner
                // exception's message is reported when there is one. Returning here stops the
                // board from opening after a failure.
                if (ex.InnerException != null)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.InnerException.Message, true, ex.InnerException);
                }
                else
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                return;
            }
            finally
            {
                // The progress bar is stopped and disposed on both the success and the failure
                // path.
                pbManager.Stop();
                pbManager.Dispose();
            }

            // Reached only on success. The parent form UID and the sales-order origin are set
            // before the board is loaded.
            MORScheduleResultsForm.ParentOrderRecomendationForm = ParentFormUID;
            MORScheduleResultsForm.FromSalesOrder = true;
            FormDispatcher.Dispatch("DORBEFEN_MORSEMRESH").LoadForm();
        }

        /// <summary>
        /// Reads U_DfltPrty from OCRD for the given CardCode from the first record. int.Parse
        /// throws if the value is blank or not a whole number.
        /// </summary>
        private int GetDefaultPriorityForCurrentBusinnesPartner(string businessPartnerName)
        {
            string priority = "";
            var itemQM = new QueryManager()
            {
                SimpleTableName = "OCRD"
            };
            itemQM.SetSimpleWhereFields("CardCode");
            itemQM.SetSimpleResultFields("U_DfltPrty");

            using (var rs = itemQM.ExecuteSimpleParameters(String.Empty, businessPartnerName))
            {
                priority = rs.Fields.Item(0).Value.ToString();
            }
            return int.Parse(priority);
        }

        /// <summary>
        /// This overload ignores orderInterval and passes only the quantity and the limits on.
        /// </summary>
        private List<double> GetQuantitiesToCreate(double Qty, double MaxQty, double MinQty, double orderInterval)
        {
            return GetQuantitiesToCreate(Qty, MaxQty, MinQty);
        }

        /// <summary>
        /// Splits a quantity into order sizes using optional limits, where 0 means no limit. Both 0
        /// returns [Qty]. With only a minimum, Qty is raised to it, so 5 with minimum 10 gives
        /// [10]. Otherwise the quantity is cut into pieces of MaxQty, and a remainder below MinQty
        /// is raised to it. Example: 210 with maximum 100 and minimum 20 gives [100, 100, 20]; 250
        /// gives [100, 100, 50].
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
                quantities.Add(MinQty);
                return quantities;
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
            quantities.Add(MaxQty);
            quantities.AddRange(GetQuantitiesToCreate(Qty - MaxQty, MaxQty, MinQty));
            return quantities;
        }

        /// <summary>
        /// Fills the three ref values with the item's minimum, maximum and multiple order
        /// quantities from ItemUtils.GetMinMaxQty.
        /// </summary>
        private void GetMinMaxOrderQty(RowData item, ref double minOrderQty, ref double maxOrderQty, ref double ordrMultiQty)
        {
            ItemUtils.GetMinMaxQty(String.Empty, item.ItemCode, ref minOrderQty, ref maxOrderQty, ref ordrMultiQty);
        }

        /// <summary>
        /// Creates one manufacturing order for the line held in the static SalesOrderForm.Data. It
        /// is blocked when the item and revision are marked as material phantoms and OADP U_MatPhMO
        /// is not "Y".
        /// </summary>
        private static void CreateManufacturingOrderForRowOld(MenuEvent menuEvent)
        {
            // Check if part of material is phantom
            if (QueryManager.ExecuteSimpleQuery<string>(String.Empty, "@DORBEFEN_IDT1", "U_MatPhantom", new[] { "U_ParentItemCode", "U_Code" }, new Object[] { SalesOrderForm.Data.ItemCode, SalesOrderForm.Data.Revision }).Equals("Y", StringComparison.InvariantCultureIgnoreCase) && !QueryManager.ExecuteSimpleQuery<string>(String.Empty, "OADP", "U_MatPhMO").Equals("Y", StringComparison.InvariantCultureIgnoreCase))
            {
                Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_SalesOrder_ManufacturingOrderCreationForMaterialPhantomDisabled", SalesOrderForm.Data.ItemCode);
                return;
            }
            try
            {

                var mor = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;

                // Values are filled only if the dispatched form's TypeEx is DORBEFEN_ManufacOrd.
                // The document first loads the form's current values and is then overwritten with
                // the sales-order data.
                Form subForm = FormDispatcher.Dispatch("DORBEFEN_6").LoadForm();
                try
                {
                    subForm.Freeze(true);
                    if (subForm.TypeEx == "DORBEFEN_ManufacOrd")
                    {
                        (mor as UIUDOBean).LoadFromForm(subForm);

                        SAPbouiCOM.EditText scheduleDateEditText = (menuEvent.CurrentForm.Items.Item("4").Specific as SAPbouiCOM.EditText);

                        TimeSpan internalLeadTime = SchedulingQueries.GetValueOfInternalLeadTime(String.Empty, scheduleDateEditText.Value, SalesOrderForm.Data.ItemCode, SalesOrderForm.Data.Revision, SalesOrderForm.Data.WarehouseCode, SalesOrderForm.Data.DeliveryDateTime, false, true);

                        // The required date is the delivery time minus the internal lead time. For
                        // example, a delivery at 10:00 with a 2-hour lead time gives 08:00.
                        DateTime docDeliveryDatetime = SalesOrderForm.Data.DeliveryDateTime - internalLeadTime;


                        mor.U_RequiredDate = docDeliveryDatetime;
                        mor.U_RequiredTime = docDeliveryDatetime;

                        // A configuration value of "B" schedules backward, ending at the required
                        // time. Any other value schedules forward, starting at the company's
                        // current date and time.
                        if (QueryManager.ExecuteSimpleQuery<string>(String.Empty, "@DORBEFEN_CONFIG", "U_DflSchMtd").Equals("B", StringComparison.InvariantCultureIgnoreCase))
                        {
                            mor.U_SchedulingMtd = PF_MORSchedulingMthd.SchedulingMthd_Backward;
                            mor.U_PlannedEndDate = docDeliveryDatetime;
                            mor.U_PlannedEndTime = docDeliveryDatetime;
                        }
                        else
                        {
                            mor.U_SchedulingMtd = PF_MORSchedulingMthd.SchedulingMthd_Forward;
                            mor.U_PlannedStartDate = Core.Connection.ConnectionHolder.GetCompanyDateTime();
                            mor.U_PlannedStartTime = Core.Connection.ConnectionHolder.GetCompanyDateTime();
                        }

                        mor.U_BOMCode = ItemUtils.Technology.GetBomCode(string.Empty, SalesOrderForm.Data.ItemCode, SalesOrderForm.Data.Revision);
                        mor.U_Quantity = SalesOrderForm.Data.Quantity;
                        mor.U_Warehouse = SalesOrderForm.Data.WarehouseCode;
                        mor.U_Project = SalesOrderForm.Data.ProjectCode;

                        mor.SalesOrders.U_DocEntry = SalesOrderForm.Data.DocEntry;
                        mor.SalesOrders.U_ItemCode = SalesOrderForm.Data.ItemCode;
                        mor.SalesOrders.U_ItemName = CylaLia.Core.DI.Tools.ItemUtils.GetItemName(String.Empty, SalesOrderForm.Data.ItemCode);
                        mor.SalesOrders.U_Quantity = SalesOrderForm.Data.Quantity;
                        mor.SalesOrders.U_LineNo = SalesOrderForm.Data.LineNum;
                        mor.SalesOrders.U_DocNo = SalesOrderForm.Data.DocNum.ToString();
                        mor.SalesOrders.U_WhsCode = SalesOrderForm.Data.WarehouseCode;
                        // Formulas are recalculated before scheduling, and only when the document
                        // reports that this is needed.
                        if (mor.RecalcRequired())
                        {
                            mor.RecalcFormulas();
                        }

                        ScheduleManager manager = new ScheduleManager(String.Empty);
                        // The scheduled document is written back into the form's user data sources
                        // and controls.
                        manager.Schedule(mor, true, true);

                        (mor as UDOBean).FillAllUserDataSource(subForm);
                        (mor as UIUDOBean).LoadToForm(subForm);
                    }
                }
                catch (Exception ex)
                {
                    // Failures while filling the form are reported with a translated message, and
                    // the form is still unfrozen. The outer catch covers failures in creating or
                    // dispatching the form.
                    ExceptionHandler.RegisterErrorAndDisplay(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_SalesOrder_ManufacturingOrderCreationException", ex.Message), true, ex);
                }
                finally
                {
                    subForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_SalesOrder_ManufacturingOrderCreationException", ex.Message);
            }
            finally
            {
                // SalesOrderForm.Data is reset to Empty on every path, so the next call does not
                // reuse this line.
                SalesOrderForm.Data = SalesOrderForm.Empty;
            }
        }

        /// <summary>
        /// Looks up an ORDR DocEntry by series and document number. It returns -1 when no row
        /// matches, and otherwise the DocEntry of the first record.
        /// </summary>
        private int GetDocEntry(string seriesNum, string docNum)
        {
            QueryManager orderQM = new QueryManager
            {
                SimpleTableName = "ORDR"
            };
            orderQM.SetSimpleResultFields("DocEntry");
            orderQM.SetSimpleWhereFields("Series", "DocNum");
            using (var rs = orderQM.ExecuteSimpleParameters(String.Empty, seriesNum, docNum))
            {
                if (rs.RecordCount == 0)
                    return -1;
                return rs.Fields.Item("DocEntry").Value;
            }
        }


    }
}
