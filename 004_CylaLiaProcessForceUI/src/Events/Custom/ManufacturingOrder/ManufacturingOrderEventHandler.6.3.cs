/*
 * Handles clicks and data-selector results on the manufacturing order form, and holds the helpers
 * those handlers use. These helpers refill combo boxes, show or hide supplier fields and switch
 * grid cells between editable and read-only. Most edits follow one round trip, all while the form
 * is frozen: create an order document with UdoFactoryClass, fill it from the form with
 * LoadFromForm, change it, and write it back with LoadToForm. Picking a revision takes two steps.
 * The click on item "59" opens a DataSelector with a revision query, and OnDataSelectionAfter then
 * applies the chosen row to the order. OnClickAfter picks its branch by the clicked item UID, and
 * the branch for the operation status column returns early.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Documents.ManufacturingResource;
using CylaLia.ProcessForce.API.Documents.Resource;
using CylaLia.ProcessForce.API.Documents.Routing;
using CylaLia.ProcessForce.API.Documents.Routing.RoutingOperation;
using CylaLia.ProcessForce.API.Documents.Routing.RoutingOperationResource;
using CylaLia.ProcessForce.API.Enumerators;
using static CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.ProcessForce.UI.Forms.Behaviors;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrder;
using CylaLia.ProcessForce.UI.Forms.Custom.MD.Operation;
using CylaLia.ProcessForce.UI.Forms.Custom.MD.Resource;
using CylaLia.ProcessForce.UI.Forms.Standard.PO;
using SAPbouiCOM;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Documents.Service;
using System.Data;
using static CylaLia.Core.UI.Tools.UITools;

using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Items.BillOfMaterials;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI.Database;
using static CylaLia.Core.DI.Database.SapRecordset;
using CylaLia.Core.UI.Attributes;
using static CylaLia.ProcessForce.UI.Events.ResourceMakespanExposure;

using CylaLia.ProcessForce.Gantt;
using CylaLia.ProcessForce.Gantt.Core;
using CylaLia.ProcessForce.Gantt.Services;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.UI.Forms.Standard.MSO;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.API;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    using CylaLia.Core.Connection;
    using CylaLia.Core.DI.Extensions.SAP;
    using CylaLia.Core.UI.Tools.MTX2;
    using CylaLia.Core.UI.Tools.Reports;
    using CylaLia.Core.UI.Tools.Reports.Print;
    using CylaLia.Core.UI.Tools.Reports.Print.PrintEvents;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Tools;
    using CylaLia.ProcessForce.Database;
    using CylaLia.ProcessForce.UI.Enumerators;
    using CylaLia.ProcessForce.UI.Events.Standard.Warehouse;
    using DlhSoft.ProjectData.GanttChart.LightWPF;
    using Newtonsoft.Json;
    using UI.Forms.Custom.MRP;
    using UI.Forms.Custom.PurchaseOrderProcess;
    using CylaLia.Core.UI;
    using CylaLia.Core.UI.Menu;
    using CylaLia.Core.Helpers;
    using CylaLia.Core.Common;
    using CylaLia.Core.Translations;

    /// <summary>
    /// Enables event <c>Manufacturing Order</c>
    /// </summary>
    internal partial class ManufacturingOrderEventHandler : ApplicationItemEvent
    {

        #region add-on methods

        /// <summary>
        /// Rebuilds the resource combo "rscRPCbx" so it lists only resources on the operation code
        /// held in the OprRsPrpDS user data source. It reads those resources from the order
        /// document loaded from the form. The form stays frozen while it works, and the finally
        /// block unfreezes it even if a step throws.
        /// </summary>
        private void GetResourceNames(Form frm)
        {
            try
            {
                frm.Freeze(true);
                SAPbouiCOM.ComboBox rscRPCbx = frm.Items.Item("rscRPCbx").Specific as SAPbouiCOM.ComboBox;
                // Removes entries by index 0 until none are left, because each removal shifts the
                // next entry to the front.
                while (rscRPCbx.ValidValues.Count != 0)
                {
                    rscRPCbx.ValidValues.Remove(0, BoSearchKey.psk_Index);
                }
                rscRPCbx.ValidValues.Add("-1", "");

                UserDataSource oprCode = frm.DataSources.UserDataSources.Item("OprRsPrpDS");
                UserDataSource rscCode = frm.DataSources.UserDataSources.Item("RscRsPrpDS");
                ComboBox rscs = frm.Items.Item("rscRPCbx").Specific as ComboBox;
                string oprCodeValue = "";

                API.Documents.ManufacturingOrder.IManufacturingOrder order = null;
                ClearComboBox(rscs, "0", "");

                // Resets the selected resource key to "0" before the list is rebuilt.
                rscCode.Value = "0";
                oprCodeValue = oprCode.Value.Trim();
                // Builds a fresh order document from the current form contents, so the resource
                // lines reflect unsaved edits on screen.
                order = UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.ManufacturingOrder) as API.Documents.ManufacturingOrder.IManufacturingOrder;
                (order as UIUDOBean).LoadFromForm(frm);

                // RoutingOperationResources is a cursor-style collection, so SetCurrentLine(i)
                // must run before each U_ field read.
                for (int i = 0; i < order.RoutingOperationResources.Count; i++)
                {
                    order.RoutingOperationResources.SetCurrentLine(i);
                    // Skips lines with no resource code, so blank rows never become combo entries.
                    if (!String.IsNullOrEmpty(order.RoutingOperationResources.U_RscCode))
                    {
                        if (order.RoutingOperationResources.U_RtgOprCode.ToString() == oprCodeValue)
                        {
                            // The combo value is the routing operation resource code and the shown
                            // text is the resource code. For example, a line with U_RtgOprCode 10,
                            // U_RtgOprRscCode 3 and U_RscCode "MILL" adds ("3", "MILL") only when
                            // the data source holds "10".
                            rscs.ValidValues.Add(order.RoutingOperationResources.U_RtgOprRscCode.ToString(), order.RoutingOperationResources.U_RscCode);
                        }
                    }
                }
            }
            finally
            {
                frm.Freeze(false);
            }

        }

        /// <summary>
        /// Shows the supplier code field, its label and its button only when the header's
        /// U_ProdType is "E", and hides them for any other value, including blank. The form is
        /// frozen during the change and unfrozen in finally.
        /// </summary>
        private void ChangeSubSupplyierVisualStyle(PItemEvent itemevent)
        {
            SAPbouiCOM.Form form = itemevent.CurrentForm;
            try
            {
                form.Freeze(true);
                DBDataSource moHeader = form.DataSources.DBDataSources.Item("@DORBEFEN_OMOR");
                // Trim handles padded values, so "E " still counts as "E".
                bool isSupplier = moHeader.GetValue("U_ProdType", 0).Trim() == "E" ? true : false;
                Items items = form.Items;
                Item supplier = items.Item("SuppCode");
                supplier.Visible = isSupplier;
                Item supplierLabel = items.Item("SuppCLnl");
                supplierLabel.Visible = isSupplier;
                Item supplierFromForm = items.Item("SuppCBtn");
                supplierFromForm.Visible = isSupplier;

                // Assigns the current pane level back to itself, so the active pane does not
                // change.
                form.PaneLevel = form.PaneLevel;
                // Releases the COM wrappers obtained in this method once the visibility changes
                // are done.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items, moHeader, supplier, supplierLabel, supplierFromForm);
            }
            finally
            {
                
                form.Freeze(false);
            }
        }

        /// <summary>
        /// These three wrappers pass String.Empty and the property or word code through to
        /// ItemUtils.Technology and return its result unchanged.
        /// </summary>
        private string GetOperationPropertyName(string prp)
        {
            return API.Tools.ItemUtils.Technology.GetOperationPropertyName(String.Empty, prp);
        }
        private string GetResourcePropertyName(string prp)
        {
            return API.Tools.ItemUtils.Technology.GetResourcePropertyName(String.Empty, prp);
        }
        private string GetWordCodeNames(string prp)
        {
            return API.Tools.ItemUtils.Technology.GetWordName(String.Empty, prp);
        }

        /// <summary>
        /// Maps a matrix item UID to the DB data source table behind it. The match is exact and
        /// case-sensitive, and any other UID gives String.Empty, so callers must check for that
        /// empty result.
        /// </summary>
        private string GetDBDataSourceUID(string itemUID)
        {
            if (itemUID.Equals("Items")) { return "@DORBEFEN_MOR3"; }
            if (itemUID.Equals("CoProducts")) { return "@DORBEFEN_MOR1"; }
            if (itemUID.Equals("Scraps")) { return "@DORBEFEN_MOR4"; }

            return String.Empty;
        }

        /// <summary>
        /// Reads the selected value of the combo box in the clicked matrix cell. The cell must be a
        /// combo box with a selected entry, otherwise the cast or Selected.Value fails.
        /// </summary>
        private string GetComboBoxValue(PItemEvent itemEvent)
        {
            SAPbouiCOM.Matrix matrix = GetItem(itemEvent.CurrentForm, itemEvent.ItemUID).Specific as SAPbouiCOM.Matrix;
            return (GetMatrixCell(matrix, itemEvent.ColUID, itemEvent.Row) as SAPbouiCOM.ComboBox).Selected.Value;
        }

        /// <summary>
        /// Makes the six property columns of "OperPrpGrd" editable in every row and leaves the
        /// other columns as they are. DisableOperationPropertiesGrid, EnableResourcePropertiesGrid
        /// and DisableResourcePropertiesGrid repeat the same steps, changing only the grid UID or
        /// the flag.
        /// </summary>
        private void EnableOperationPropertiesGrid(Form frm)
        {

            var grid = frm.Items.Item("OperPrpGrd").Specific as SAPbouiCOM.Grid;
            List<int> gridNum = new List<int>();

            // Only columns whose UniqueID appears in this list are touched, and columns the grid
            // lacks are simply not found.
            string[] canBeEdited = { "U_PrpCode", "PrpName", "U_PrpConType", "U_PrpConValue", "U_PrpConValueTo", "U_UnitOfMeasure" };

            for (int i = 0; i < grid.Columns.Count; i++)
            {
                if (canBeEdited.Contains(grid.Columns.Item(i).UniqueID))
                {
                    // Column positions are stored 1-based for SetCellEditable. For example, if the
                    // grid columns are DocEntry, U_PrpCode and PrpName, gridNum becomes {2, 3}.
                    gridNum.Add(i + 1);
                }
            }
            // Rows also run 1-based, from 1 to Rows.Count. An empty grid makes no calls.
            for (int i = 1; i < grid.Rows.Count + 1; i++)
            {
                foreach (var x in gridNum)
                {

                    grid.CommonSetting.SetCellEditable(i, x, true);
                }
            }
        }

        /// <summary>
        /// Does the same as EnableOperationPropertiesGrid on "OperPrpGrd" but sets the cells
        /// read-only.
        /// </summary>
        private void DisableOperationPropertiesGrid(Form frm)
        {
            var grid = frm.Items.Item("OperPrpGrd").Specific as SAPbouiCOM.Grid;
            List<int> gridNum = new List<int>();

            string[] canBeEdited = { "U_PrpCode", "PrpName", "U_PrpConType", "U_PrpConValue", "U_PrpConValueTo", "U_UnitOfMeasure" };
            for (int i = 0; i < grid.Columns.Count; i++)
            {
                if (canBeEdited.Contains(grid.Columns.Item(i).UniqueID))
                {
                    gridNum.Add(i + 1);
                }
            }
            for (int i = 1; i < grid.Rows.Count + 1; i++)
            {
                foreach (var x in gridNum)
                {

                    grid.CommonSetting.SetCellEditable(i, x, false);
                }
            }
        }
        /// <summary>
        /// Makes the six property columns of the resource properties grid "ResPrpGrd" editable in
        /// every row.
        /// </summary>
        private void EnableResourcePropertiesGrid(Form frm)
        {
            var grid = frm.Items.Item("ResPrpGrd").Specific as SAPbouiCOM.Grid;
            List<int> gridNum = new List<int>();

            string[] canBeEdited = { "U_PrpCode", "PrpName", "U_PrpConType", "U_PrpConValue", "U_PrpConValueTo", "U_UnitOfMeasure" };
            for (int i = 0; i < grid.Columns.Count; i++)
            {
                if (canBeEdited.Contains(grid.Columns.Item(i).UniqueID))
                {
                    gridNum.Add(i + 1);
                }
            }
            for (int i = 1; i < grid.Rows.Count + 1; i++)
            {
                foreach (var x in gridNum)
                {

                    grid.CommonSetting.SetCellEditable(i, x, true);
                }
            }
        }

        /// <summary>
        /// Sets the same six columns of "ResPrpGrd" read-only in every row.
        /// </summary>
        private void DisableResourcePropertiesGrid(Form frm)
        {
            var grid = frm.Items.Item("ResPrpGrd").Specific as SAPbouiCOM.Grid;
            List<int> gridNum = new List<int>();

            string[] canBeEdited = { "U_PrpCode", "PrpName", "U_PrpConType", "U_PrpConValue", "U_PrpConValueTo", "U_UnitOfMeasure" };
            for (int i = 0; i < grid.Columns.Count; i++)
            {
                if (canBeEdited.Contains(grid.Columns.Item(i).UniqueID))
                {
                    gridNum.Add(i + 1);
                }
            }
            for (int i = 1; i < grid.Rows.Count + 1; i++)
            {
                foreach (var x in gridNum)
                {

                    grid.CommonSetting.SetCellEditable(i, x, false);
                }
            }
        }

        private bool CheckInventory(string value, string indexValue){

            return true;
        }

        #endregion

        #region event handlers
        /// <summary>
        /// Runs after any click on the manufacturing order form. SwitchPanel always runs first,
        /// then the branch for the clicked item UID runs. Only the operation status branch returns
        /// early, and each of the other branches runs when its UID matches.
        /// </summary>
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SwitchPanel(ref itemEvent);

            Form currentForm = itemEvent.CurrentForm;

            if (itemEvent.ItemUID == "9")
            {
                UpfillStatusValues(currentForm);
            }

            if (itemEvent.ItemUID == "1")
            {
                // A click on item "1" clears updateClickAfterParentCflGuard so later handling is
                // no longer held back by it.
                updateClickAfterParentCflGuard = false;
            }

            if (itemEvent.ItemUID == "Operation")
            {
                if (itemEvent.ColUID == "U_Status")
                {
                    // Refills the status combo in the clicked operation row with four codes (NS,
                    // ST, HO, FI) and their translated texts, so the list always follows the
                    // current language.
                    ComboBox cb = (form.Items.Item("Operation").Specific as SAPbouiCOM.Matrix).GetCellSpecific("U_Status", itemEvent.Row);
                    ClearComboBox(cb);
                    cb.ValidValues.Add("NS", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusNS"));
                    cb.ValidValues.Add("ST", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusST"));
                    cb.ValidValues.Add("HO", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusHO"));
                    cb.ValidValues.Add("FI", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusFI"));
                    currentForm.Freeze(false);
                    // Returns here, so the checks for other item UIDs below are not evaluated for
                    // this click.
                    return;
                }
            }

            // Item "59" opens a single-selection DataSelector listing revisions of the header
            // item, and it needs an item code on the header.
            if (itemEvent.ItemUID.Equals("59"))
            {

                Form frm = itemEvent.CurrentForm;
                API.Documents.ManufacturingOrder.IManufacturingOrder moDocument = UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.ManufacturingOrder) as API.Documents.ManufacturingOrder.IManufacturingOrder;
                (moDocument as UIUDOBean).LoadFromForm(frm, "header");
                // Only the header is loaded, because only U_ItemCode is needed.
                String itemCode = moDocument.U_ItemCode;
                // With no item code there is nothing to list, so no selector opens.
                if (String.IsNullOrEmpty(itemCode))
                {
                    return;
                }
                var title = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ItemMassReplace_CFL_Title");
                var codeLabel = CylaLia.Core.Translations.Translation.GetTranslatedColumnName("ItemMassReplaceDataSelectorCodeColumn");
                var descriptionLabel = CylaLia.Core.Translations.Translation.GetTranslatedColumnName("ItemMassReplaceDataSelectorDescriptionColumn");
                var statusLabel = CylaLia.Core.Translations.Translation.GetTranslatedColumnName("ItemMassReplaceDataSelectorStatusColumn");
                var validFromLabel = CylaLia.Core.Translations.Translation.GetTranslatedColumnName("ItemMassReplaceDataSelectorValidFromColumn");
                var validToLabel = CylaLia.Core.Translations.Translation.GetTranslatedColumnName("ItemMassReplaceDataSelectorValidToColumn");

                // The static DataSelectorForm settings must all be set before
                // Dispatch("DataSelector").LoadForm(), because the selector reads them when it
                // opens.
                DataSelectorForm.FormUid = frm.UniqueID;
                DataSelectorForm.Title = title;
                DataSelectorForm.InfoMessage = String.Empty;
                DataSelectorForm.MultipleSelection = false;

                // The query is keyed by the item detail code for the item rather than by the raw
                // item code.
                var itemDetailsCode = ItemDetails.GetItemDetailCode(String.Empty, itemCode);

                string act = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsRevisionStatusACT");
                string bpo = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsRevisionStatusBPO");
                string eng = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsRevisionStatusENG");
                string obs = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsRevisionStatusOBS");
                // The four translated revision-status texts are passed as parameters along with
                // the item detail code.
                var query = new QueryManager
                {
                    CommandText = itemActiveRevisionsQuery,
                };

                query.AddParameter("Code", itemDetailsCode);
                query.AddParameter("ACT", act);
                query.AddParameter("BPO", bpo);
                query.AddParameter("ENG", eng);
                query.AddParameter("OBS", obs);

                // The selector receives the prepared SQL text, not a filled table.
                DataSelectorForm.DataTable = query.GetPreparedSQL();
                // Nine captions are supplied, five from column names and four from messages. They
                // label the selector grid columns in order.
                DataSelectorForm.GridCaptions = new string[] { codeLabel, descriptionLabel, statusLabel, validFromLabel, validToLabel,
                    CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Remarks"),
                    CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_default"),
                    CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Costingefault"),
                    CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MRPDefault")
                };
                CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DataSelector").LoadForm();

            }

            // A click on the SubItm column of a real Items row (row 1 or higher) writes the order
            // back to the form after touching the row's sub-receipt flag.
            if (itemEvent.ItemUID == "Items" && itemEvent.ColUID == "SubItm" && itemEvent.Row >= 1)
            {
                try
                {
                    itemEvent.CurrentForm.Freeze(true);
                    API.Documents.ManufacturingOrder.IManufacturingOrder moDoc = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ManufacturingOrder);
                    (moDoc as API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                    moDoc.Items.SetCurrentLine((itemEvent.Row) - 1);
                    if (moDoc.Items.U_SubRecepitItem == API.Enumerators.YesNoType.yntYes)
                    {
                        moDoc.Items.U_SubRecepitItem = API.Enumerators.YesNoType.yntNo;
                        // Setting the flag to No and then back to Yes leaves it as Yes but runs
                        // the property setter twice before the document is written back to the
                        // form. A flag that is already No is left alone.
                        moDoc.Items.U_SubRecepitItem = API.Enumerators.YesNoType.yntYes;
                    }
                    (moDoc as API.Core.UIUDOBean).LoadToForm(itemEvent.CurrentForm);
                }
                finally
                {
                    itemEvent.CurrentForm.Freeze(false);
                }
            }
        }

        /// <summary>
        /// Applies a row chosen in the DataSelector to a manufacturing order form. It acts only
        /// when DataSelectorHolder has a form UID and the target form's type is
        /// "DORBEFEN_ManufacOrd".
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            if (!String.IsNullOrEmpty(DataSelectorHolder.FormUid))
            {
                if (ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_ManufacOrd")
                {
                    Form frm = ConnectionHolder.Application.Forms.Item(FormUid);
                    try
                    {
                        // SortedList entries are reached through Keys[0], so only the first
                        // selected row is used. An empty result, or an empty first row, changes
                        // nothing and leaves the selector open.
                        if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                        {
                            Dictionary<string, object> choosenValues = data[data.Keys[0]];
                            // The selector's "Code" column holds the revision. The "Description"
                            // value is read into itemCode but is not used afterwards.
                            var revision = (string)choosenValues["Code"];
                            var itemCode = (string)choosenValues["Description"];
                            API.Documents.ManufacturingOrder.IManufacturingOrder moDocument = UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.ManufacturingOrder) as API.Documents.ManufacturingOrder.IManufacturingOrder;
                            frm.Freeze(true);
                            // Switches an unchanged form to update mode so the revision change can
                            // be saved.
                            if (frm.Mode == BoFormMode.fm_OK_MODE)
                            {
                                frm.Mode = BoFormMode.fm_UPDATE_MODE;
                            }

                            (moDocument as UIUDOBean).LoadFromForm(frm);
                            // The new revision is set on a document filled from the current form
                            // and then written back to it.
                            moDocument.U_Revision = revision;
                            (moDocument as UIUDOBean).LoadToForm(frm);

                            (moDocument as API.Documents.ManufacturingOrder.ManufacturingOrder).SetSubcontactingVisibility(frm);
                            // After the revision is written back, the subcontracting fields and
                            // the revision combo box are refreshed to match the document.
                            API.Documents.ManufacturingOrder.ManufacturingOrder.UIRefreshRevisionCombobox(frm);

                            frm.Freeze(false);
                            // Both selector objects are disposed only after a successful apply.
                            DataSelectorForm.Dispose();
                            DataSelectorHolder.Dispose();
                        }
                        return;
                    }
                    catch (API.Documents.ManufacturingOrder.InvalidRevisionException ex)
                    {
                        // An invalid revision only shows a status bar message and is not
                        // registered as an error.
                        ConnectionHolder.Application.SetStatusBarMessage(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Medium, true);

                    }
                    catch (API.Documents.ManufacturingOrder.BillOfMaterialsNotExistsException ex)
                    {

                        // A missing bill of materials is both shown on the status bar and
                        // registered with the exception handler.
                        ConnectionHolder.Application.SetStatusBarMessage(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Medium, true);
                        Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    catch (Exception ex)
                    {
                        // Any other failure is only registered with the exception handler. The
                        // finally block still unfreezes the form, including after the early
                        // return.
                        Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        frm.Freeze(false);
                    }

                }
            }
        }

        #endregion

        /// <summary>
        /// For each row of the resource grid, isMachine is taken by comparing the row's U_RscType
        /// with "T". If it is set, U_MachineCode becomes editable and the eleven time, rate, cycle
        /// and resource-count columns become read-only; otherwise the reverse applies.
        /// </summary>
        public static void SetMachineCodeEditable(Grid grd)
        {
            SAPbouiCOM.DataTable dt = grd.DataTable;
            // This overload returns a 1-based position and is used as-is.
            int machine = GetGridColumnNumber(grd, "U_MachineCode");
            // This overload returns 0-based positions, so +1 is added below. For example, with
            // columns U_RscType, U_MachineCode and U_RunTime, machine is 2, runTime is {2}, and
            // the U_RunTime cells are set at column 3.
            List<int> runTime = GetGridColumnNumber(grd, new[] { "U_QueueTime", "U_SetupTime", "U_RunTime", "U_StockTime", "U_RunRate", "U_SetupRate", "U_StockRate", "U_QueueRate", "U_HasCycles", "U_CycleCap", "U_NrOfResources" });
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                var U_RscType = dt.GetValue("U_RscType", i);
                var isMachine = U_RscType == "T";
                // Grid rows are 1-based, so DataTable row i is grid row i + 1.
                grd.CommonSetting.SetCellEditable(i + 1, machine, isMachine);
                foreach (var item in runTime)
                {
                    grd.CommonSetting.SetCellEditable(i + 1, item + 1, !isMachine);
                }

            }
        }

        /// <summary>
        /// Returns the 0-based positions of every column whose UniqueID is in columnUID, in grid
        /// order. The result is empty if none match.
        /// </summary>
        private static System.Collections.Generic.List<int> GetGridColumnNumber(SAPbouiCOM.Grid mtx, string[] columnUID)
        {
            var temp = new System.Collections.Generic.List<int>();
            for (int i = 0; i < mtx.Columns.Count; i++)
            {
                SAPbouiCOM.GridColumn col = mtx.Columns.Item(i);
                if (columnUID.Contains(col.UniqueID))
                {
                    temp.Add(i);
                }
            }
            return temp;
        }

        /// <summary>
        /// Returns the 1-based position of the first column whose UniqueID equals coluid.
        /// </summary>
        private static int GetGridColumnNumber(SAPbouiCOM.Grid grid, string coluid)
        {

            int counter = 1;
            foreach (SAPbouiCOM.GridColumn item in grid.Columns)
            {
                if (item.UniqueID == coluid)
                {
                    return counter;
                }
                counter++;
            }
            // Returns 0 when no column matches.
            return 0;
        }

        private Dictionary<string, string> GetResourceNames(IManufacturingOrder mor)
        {
            Dictionary<string,string> rscDict = new Dictionary<string, string>();

            if(mor.RoutingOperationResources.Any(p=>!string.IsNullOrEmpty(p.U_RscCode)))
            {
                QueryManager qm = new QueryManager();

                qm.SimpleTableName = "@DORBEFEN_ORSC";
                qm.SetSimpleResultFields("U_RscCode", "U_RscName");
                qm.SetSimpleWhereFields("U_RscCode");

                // The non-empty resource codes are turned into an IN list. The recordset is
                // disposed by the using block even if reading fails.
                using (var rs = qm.ExecuteSimpleParameters(String.Empty, QueryManager.GenerateSqlInStatment(mor.RoutingOperationResources.Where(p => !string.IsNullOrEmpty(p.U_RscCode)).Select(p => p.U_RscCode))))
                {
                    for (int i = 0; i < rs.RecordCount; i++)
                    {
                        // The fields are read by position: 0 is U_RscCode and 1 is U_RscName,
                        // following the order given to SetSimpleResultFields.
                        var code = rs.Fields.Item(0).Value;
                        var name = rs.Fields.Item(1).Value;

                        // Dictionary.Add throws if the query returns the same code twice.
                        rscDict.Add(code, name);

                        // MoveNext is needed to advance the recordset. Without it the same first
                        // row would be read RecordCount times.
                        rs.MoveNext();
                    }
                }

                return rscDict;
            }
            else
            {
                return rscDict;
            }
        }
    }
}
