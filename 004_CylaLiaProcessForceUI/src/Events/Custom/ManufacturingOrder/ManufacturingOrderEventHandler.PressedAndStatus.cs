/*
 * Handles events on the manufacturing order form, with cached data shared through FormDataHolder
 * (keyed by form UniqueID or by "MOR" plus DocEntry) and through static properties of
 * ReceiptFromProductionGrid and DataSelectorForm. Before a record loads, cached relation data is
 * reset; before a sales order picker opens, add mode is refused. After an item is pressed, the
 * handler branches on the item UID. It opens linked revision, BOM, relations and yield formula
 * forms, toggles cycle capacity editing, and after the main button either refreshes the form by
 * status and relation flag or fills the default series and number. Helpers map stored two-letter
 * status codes to ManufacturingOrderStatus, collect test protocol codes and fill an operation
 * picker.
 */
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Grid;
using CylaLia.ProcessForce.UI.Forms.Custom;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.Core.UI.Events.EventArgs;
using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrderRelations;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Mapping;
using CylaLia.Core.Connection;
using Matrix = SAPbouiCOM.Matrix;
using Item = SAPbouiCOM.Item;
using CylaLia.ProcessForce.API.Grid.ManufacturingOrderReceiptFromProduction;
using CylaLia.ProcessForce.API.Tools.Items;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.ReceiptFromProduction;
using CylaLia.Core.Translations;
using CylaLia.Core.UI;
using Microsoft.Win32;
using System.Linq;
using CylaLia.Core;
using CylaLia.Core.Messages;
using CylaLia.Core.Logging;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Forms;
using static CylaLia.ProcessForce.API.Queries.Query;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    partial class ManufacturingOrderEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Reads the order still shown on the form and, only when it has a saved DocEntry, resets
        /// cached relation data under the key "MOR" plus DocEntry, e.g. "MOR42"; unsaved orders
        /// with DocEntry 0 or less leave the cache alone.
        /// </summary>
        public override void OnFormDataLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            API.Documents.ManufacturingOrder.IManufacturingOrder manufacturingOrder = UDOUtills.GetLastVersionUDO(new API.Documents.ManufacturingOrder.ManufacturingOrder());
            manufacturingOrder.LoadFromForm(itemEvent.CurrentForm);
            if (manufacturingOrder.DocEntry > 0)
            {
                if (FormDataHolder.GetResource("MOR" + manufacturingOrder.DocEntry, "relationModel") != null)
                {
                    FormDataHolder.Clear("MOR" + manufacturingOrder.DocEntry);
                }
                // Only an existing TempData entry is replaced by an empty list; a key that never
                // held one gets none added.
                if (FormDataHolder.GetResource("MOR" + manufacturingOrder.DocEntry, "TempData") != null)
                {
                    FormDataHolder.SetResource("MOR" + manufacturingOrder.DocEntry, "TempData", new List<ManufacturingOrderRelationUIModel>());
                }
            }
        }

        /// <summary>
        /// Only the "docNoCol" column of the "SalesOrd" matrix on a manufacturing order form is
        /// handled. The clicked row is stored before the mode check, so it is set even when the
        /// picker is then refused.
        /// </summary>
        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var frm = itemEvent.CurrentForm;
            if (frm.TypeEx == ManufacturingOrderTypes.ObjectId && itemEvent.ItemUID == "SalesOrd" && itemEvent.ColUID == "docNoCol")
            {
                ReceiptFromProductionGrid.SalesOrderCFLRowNo = itemEvent.Row;
                if (frm.Mode == BoFormMode.fm_ADD_MODE)
                {
                    // Cancelling the bubble stops the picker from opening while the order is in
                    // add mode, and the status bar shows the translated error instead.
                    SetBubbleEvent(false);
                    Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_SalesOrderInMorAddModeError"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }
        }

        /// <summary>
        /// Moves a form in OK mode to update mode; forms in add, find or update mode keep their
        /// mode.
        /// </summary>
        private void SetUpdateForm(Form frm)
        {
            if (frm.Mode == BoFormMode.fm_OK_MODE)
                frm.Mode = BoFormMode.fm_UPDATE_MODE;
        }

        /// <summary>
        /// The three link buttons form one if/else chain, while the later checks each run on their
        /// own. The closing switch acts only on item "1". The relations branch can return early,
        /// but then the switch would have done nothing anyway.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var frm = itemEvent.CurrentForm;

            #region LinkButtons
            // Loads only the header part to get the item code, looks up that item's revision code
            // and opens the revision master data form on it.
            if (itemEvent.ItemUID.Equals("lnkRev"))
            {
                API.Documents.ManufacturingOrder.IManufacturingOrder manufacturingOrder;
                manufacturingOrder = UDOFactory.CreateDocument() as API.Documents.ManufacturingOrder.IManufacturingOrder;
                (manufacturingOrder as API.Core.UIUDOBean).LoadFromForm(frm, "header");
                var itemCode = manufacturingOrder.U_ItemCode;
                var revision = API.Tools.Items.ItemDetails.GetItemDetailCode(code: itemCode);
                FormOpener.OpenMasterDataForm(RevisionTypes.ObjectId, revision, ObjectTypes.Revision, false);
            }
            else if (itemEvent.ItemUID.Equals("advRelBtn"))
            {
                API.Documents.ManufacturingOrder.IManufacturingOrder manufacturingOrder = UDOUtills.GetLastVersionUDO(new API.Documents.ManufacturingOrder.ManufacturingOrder());
                manufacturingOrder.LoadFromForm(itemEvent.CurrentForm);
                // Relations need a saved order; with DocEntry 0 a warning is shown and the handler
                // returns.
                if (manufacturingOrder.DocEntry != 0)
                {
                    API.Documents.ManufacturingOrder.IManufacturingOrder parentMor;
                    // A second order object is loaded from the header only; its DocEntry and
                    // DocNum identify the parent for the relations form.
                    parentMor = UDOFactory.CreateDocument() as API.Documents.ManufacturingOrder.IManufacturingOrder;
                    (parentMor as API.Core.UIUDOBean).LoadFromForm(frm, "header");
                    var docEntry = parentMor.DocEntry;
                    Form relationsFrm = FormDispatcher.Dispatch(ManufacturingOrderRelationsType.ObjectId).LoadForm();
                    // Both resources are stored under the new relations form's UniqueID before
                    // LoadRelations runs on that form.
                    FormDataHolder.SetResource(relationsFrm.UniqueID, "formUidMOR", itemEvent.CurrentForm.UniqueID);
                    FormDataHolder.SetResource(relationsFrm.UniqueID, "parentMor", parentMor);
                    ManufacturingOrderRelationsForm.LoadRelations(relationsFrm);
                    Item item = relationsFrm.Items.Item("curntLbl");
                    // The label shows the translated caption, a space and the parent's DocNum,
                    // e.g. the caption followed by " 1005".
                    string text = Translation.GetTranslatedMessage("DORBEFEN_CurrentManufacturingOrderNumber") + " " + parentMor.DocNum;
                    (item.Specific as SAPbouiCOM.StaticText).Caption = text;
                }
                else
                {
                    Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_FirstCreateMORThanRelations"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Warning);
                    return;
                }
            }
            else if (itemEvent.ItemUID.Equals("lnkBOM"))
            {
                // The header's item code and revision together select the BOM code, which is
                // opened as a technology master data form.
                API.Documents.ManufacturingOrder.IManufacturingOrder manufacturingOrder = UDOFactory.CreateDocument() as API.Documents.ManufacturingOrder.IManufacturingOrder;
                (manufacturingOrder as API.Core.UIUDOBean).LoadFromForm(frm, "header");
                var itemCode = manufacturingOrder.U_ItemCode;
                var revision = manufacturingOrder.U_Revision;
                var bomCode = API.Tools.Items.ItemDetails.GetBomCode(code: itemCode, revision: revision);
                FormOpener.OpenMasterDataForm(TechnologyTypes.ObjectId, bomCode, ObjectTypes.Technology, false);
            }
            #endregion

            // A press on the Operation matrix number column calls OperationMatrixSelectionChanging
            // with true; the main button in OK mode calls it with false.
            if (itemEvent.ItemUID == "Operation" && itemEvent.ColUID == "noCol")
            {
                OperationMatrixSelectionChanging(frm, true);
            }
            if (itemEvent.ItemUID == "yieFBtn")
            {
                var yieldFormulaFrm = FormDispatcher.Dispatch(YieldFormulaTypes.ObjectId).LoadForm();
                // The child's UniqueID is kept in the parent's "ChildForm" user data source, and
                // "FatherUID" on the child points back, so each form can find the other.
                itemEvent.CurrentForm.DataSources.UserDataSources.Item("ChildForm").Value = yieldFormulaFrm.UniqueID;

                // Loaded without a part name, unlike the header-only loads above; the whole object
                // is handed to the yield formula form as its UDO resource.
                var uiForm = UDOFactory.CreateDocument() as API.Documents.ManufacturingOrder.IManufacturingOrder;
                (uiForm as API.Core.UIUDOBean).LoadFromForm(frm);

                FormDataHolder.SetResource(yieldFormulaFrm.UniqueID, ResourcesKeys.UDO, uiForm);
                var yieldFormulaFrmDataSources = yieldFormulaFrm.DataSources.UserDataSources;
                // The four formulas are copied from the order into the child's user data sources:
                // yield, item, scrap and coproduct.
                yieldFormulaFrmDataSources.Item("Formula").Value = uiForm.U_YieldFormula;
                yieldFormulaFrmDataSources.Item("IFormula").Value = uiForm.U_ItemFormula;
                yieldFormulaFrmDataSources.Item("SFormula").Value = uiForm.U_ScrapFormula;
                yieldFormulaFrmDataSources.Item("CFormula").Value = uiForm.U_CoproductFormula;
                yieldFormulaFrmDataSources.Item("FatherUID").Value = FormUID;
            }

            // Only a press on the U_HasCycles column of the resource grid is handled here.
            if (itemEvent.ItemUID.Equals("OprRscGrd") && itemEvent.ColUID.Equals("U_HasCycles"))
            {
                var row = itemEvent.Row;
                var grid = frm.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.Grid;
                var dataTable = grid.DataTable;
                var cyclesCheckedColumn = dataTable.Columns.Item("U_HasCycles");
                var ignoreColumn = dataTable.Columns.Item("U_CycleCap");

                // DataTable rows start at 0, so row + 1 is passed to SetCellEditable; for data row
                // 0, grid row 1 is changed. Whether the cycle capacity cell becomes editable
                // follows the U_HasCycles value for that row.
                grid.CommonSetting.SetCellEditable(row + 1, GetCycleCapacityColumnNumber(grid), CyclesChecked(cyclesCheckedColumn.Cells.Item(row))); //Dla modu edycji, te ktore zaznaczone - umozliwiaj edycje, reszte blokuj
            }
            switch (itemEvent.ItemUID)
            {
                case "1":
                    // In OK mode the layout is reapplied from the status held in the form's data
                    // source, not from the database.
                    if (frm.Mode == BoFormMode.fm_OK_MODE)
                    {
                        API.Documents.ManufacturingOrder.ManufacturingOrder.UISetFormByStatus(frm, GetStatus(frm), true);
                        API.Documents.ManufacturingOrder.IManufacturingOrder manufacturingOrder = UDOUtills.GetLastVersionUDO(new API.Documents.ManufacturingOrder.ManufacturingOrder());
                        manufacturingOrder.LoadFromForm(itemEvent.CurrentForm);
                        OperationMatrixSelectionChanging(frm, false);

                        //Loading relations
                        using (var rs = Query.SchedulingQueries.GetAllExtendedRelationsBetweenListOfMors("", new List<string> { manufacturingOrder.DocEntry.ToString() }))
                        {
                            if (rs.RecordCount > 0)
                            {
                                frm.DataSources.UserDataSources.Item("morRelDS").Value = "Y";
                            }
                            else
                            {
                                frm.DataSources.UserDataSources.Item("morRelDS").Value = "N";
                            }
                        }
                    }
                    else if (frm.Mode == BoFormMode.fm_ADD_MODE)
                    {

                        // In add mode, defaults are filled only when DocNum (item "5") is empty
                        // and the Series combo has no selected value; a chosen series or typed
                        // number is left alone.
                        var seriesItem = frm.Items.Item("Series");
                        EditText docNum = frm.Items.Item("5").Specific as EditText;

                        if (docNum != null && string.IsNullOrEmpty(docNum.Value))
                        {
                            var seriesSpecific = seriesItem.Specific as ComboBox;
                            if (seriesSpecific != null)
                            {
                                if (seriesSpecific.Selected == null || string.IsNullOrEmpty(seriesSpecific.Selected.Value))
                                {
                                    var mordDbs = frm.DataSources.DBDataSources.Item("@DORBEFEN_OMOR");
                                    // Series valid values are loaded for add mode before the
                                    // default series is written, so the combo can show the value
                                    // set in the data source.
                                    seriesSpecific.ValidValues.LoadSeries(ManufacturingOrderTypes.ObjectId, BoSeriesMode.sf_Add);

                                    int nextNumber = 0;
                                    // GetDefaultSeriesForDocument returns the series and fills
                                    // nextNumber by ref. Both are written to row 0 of
                                    // @DORBEFEN_OMOR; e.g. if nextNumber comes back as 1005,
                                    // DocNum becomes "1005".
                                    mordDbs.SetValue("Series", 0, CylaLia.Core.DI.Tools.DocumentsHelper.GetDefaultSeriesForDocument(CylaLia.Core.Connection.ConnectionHolder.GetCompany(), ManufacturingOrderTypes.ObjectId, ref nextNumber).ToString());
                                    mordDbs.SetValue("DocNum", 0, nextNumber.ToString());

                                }
                            }
                        }
                    }
                    // Unfreezes the form after the main button in every mode, including modes that
                    // match neither branch above.
                    frm.Freeze(false);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Maps the trimmed U_Status code from the form's data source. Any unknown or empty code
        /// falls back to Released, unlike GetMORStatus, which falls back to CalculateOrderStatus.
        /// </summary>
        private ManufacturingOrderStatus GetStatus(Form frm)
        {
            switch (frm.DataSources.DBDataSources.Item("@DORBEFEN_OMOR").GetValue("U_Status", 0).Trim())
            {
                case "NS":
                    return ManufacturingOrderStatus.Planned;
                case "SC":
                    return ManufacturingOrderStatus.Scheduled;
                case "RL":
                    return ManufacturingOrderStatus.Released;
                case "ST":
                    return ManufacturingOrderStatus.Started;
                case "FI":
                    return ManufacturingOrderStatus.Finished;
                case "CL":
                    return ManufacturingOrderStatus.Closed;

                default:
                    return ManufacturingOrderStatus.Released;
            }
        }

        /// <summary>
        /// Reads U_Status from the database for the form's DocEntry, so it reflects the saved order
        /// rather than unsaved edits. A missing row, an empty value, "NO" or an unlisted code all
        /// give CalculateOrderStatus.
        /// </summary>
        private static ManufacturingOrderStatus GetMORStatus(Form frm)
        {

            var status = ManufacturingOrderStatus.CalculateOrderStatus;

            var mor = UDOFactory.CreateDocument() as API.Documents.ManufacturingOrder.IManufacturingOrder;
            (mor as API.Core.UIUDOBean).LoadFromForm(frm);

            using (QueryManager queryManager = new QueryManager())
            {
                // Builds a one-field lookup: the U_Status column of the manufacturing order table,
                // filtered on DocEntry, with the DocEntry value passed as the parameter.
                queryManager.SimpleTableName = ManufacturingOrderTable.TableName;
                queryManager.SetSimpleResultFields("U_Status");
                queryManager.SetSimpleWhereFields("DocEntry");

                using (CTRecordset rc = queryManager.ExecuteSimpleParameters("", mor.DocEntry))
                {
                    if (rc.RecordCount == 0)
                        return status;
                    var statusString = rc.Fields.Item(0).Value.ToString();
                    if (string.IsNullOrEmpty(statusString))
                        return status;

                    switch (statusString)
                    {
                        case "NS":
                            return ManufacturingOrderStatus.Planned;
                        case "SC":
                            return ManufacturingOrderStatus.Scheduled;
                        case "RL":
                            return ManufacturingOrderStatus.Released;
                        case "ST":
                            return ManufacturingOrderStatus.Started;
                        case "FI":
                            return ManufacturingOrderStatus.Finished;
                        case "CL":
                            return ManufacturingOrderStatus.Closed;
                        case "NO":
                            return ManufacturingOrderStatus.CalculateOrderStatus;
                    }
                    return status;

                }

            }
        }

        /// <summary>
        /// Returns an empty list at once for an empty item code, without running any query. A blank
        /// revision is replaced by the item's default revision, read from the first field of that
        /// query's current row.
        /// </summary>
        private List<string> GetTestProtocols(string itemCode, string revCode)
        {
            List<string> retValue = new List<string>();
            if (string.IsNullOrEmpty(itemCode)) return retValue;
            DateTime CompanyDate = ConnectionHolder.GetCompanyDate();
            if (string.IsNullOrEmpty(revCode))
            {
                using (var revDr = ItemDetailsQueries.GetDefaultRevision(string.Empty,itemCode))
                {
                    revCode = revDr.Fields.Item(0).Value;
                }
            }
            // The template query is filtered by company date, item and revision; every row's
            // "Code" is collected in recordset order until EoF.
            using (var dr = QualityControlQueries.GetTestProtocolTemplatesCodesItemCodeForRetestForMOR(string.Empty, CompanyDate, itemCode, revCode))
            {
                while (!dr.EoF)
                {
                    retValue.Add(dr.Fields.Item("Code").Value);
                    dr.MoveNext();
                }
            }
            return retValue;
        }

        /// <summary>
        /// Fills the "OperOverlay" data table and opens a single-selection picker listing
        /// operations that come before the clicked operation row. The form is frozen throughout and
        /// unfrozen in finally, even if a step throws.
        /// </summary>
        private void OpenOperationOverlayCFL(CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                form.Freeze(true);
                var mor =
                    (IManufacturingOrder) UdoFactoryClass.CreateDocument(string.Empty,
                        ObjectTypes.ManufacturingOrder);
                (mor as UIUDOBean).LoadFromForm(form, "Operation");
                var cfldataTable = form.DataSources.DataTables.Item("OperOverlay");
                cfldataTable.Rows.Clear();
                mor.RoutingOperations.SetCurrentLine(itemEvent.Row - 1);
                var curseq = mor.RoutingOperations.U_OprSequence;
                cfldataTable.Rows.Add();
                cfldataTable.SetValue("U_LineNum", cfldataTable.Rows.Count - 1, 0);
                cfldataTable.SetValue("U_OprCode", cfldataTable.Rows.Count - 1, "");
                cfldataTable.SetValue("U_OprSequence", cfldataTable.Rows.Count - 1, 0);
                cfldataTable.SetValue("U_OprName", cfldataTable.Rows.Count - 1, "");

                // Keeps only operations with a strictly lower sequence and a non-empty code. With
                // a current sequence of 30, operations at 10 and 20 are listed, but another at 30
                // is not.
                foreach (var oper in mor.RoutingOperations.Where(p =>p.U_OprSequence<curseq && !string.IsNullOrEmpty(p.U_OprCode)))
                {
                    cfldataTable.Rows.Add();
                    cfldataTable.SetValue("U_LineNum", cfldataTable.Rows.Count - 1, oper.U_LineNum);
                    cfldataTable.SetValue("U_OprCode", cfldataTable.Rows.Count - 1, oper.U_OprCode);
                    cfldataTable.SetValue("U_OprSequence", cfldataTable.Rows.Count - 1, oper.U_OprSequence);
                    // The operation name is not in the order lines, so it is looked up in
                    // @DORBEFEN_OOPR by operation code, one query per listed operation.
                    cfldataTable.SetValue("U_OprName", cfldataTable.Rows.Count - 1, QueryManager.ExecuteSimpleQuery<string>(string.Empty,"@DORBEFEN_OOPR","U_OprName","U_OprCode",oper.U_OprCode));
                }
                if (cfldataTable.Rows.Count > 0)
                {
                    // The picker's settings are static properties, so they are all set before
                    // OpenForm reads them for this call.
                    DataSelectorForm.FormUid = itemEvent.FormUID;
                    DataSelectorForm.DataTable = cfldataTable;
                    DataSelectorForm.MultipleSelection = false;
                    DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_OPEROVERLAY_CFL_Title");
                    // The four flags match the columns in order: code, name and sequence are
                    // shown, and U_LineNum is hidden but kept in the table.
                    DataSelectorForm.GridVisibles = new bool[]
                    {
                        true,
                        true,
                        true,
                        false
                    };
                    DataSelectorForm.GridCaptions = new string[]
                    {
                        Translation.GetTranslatedMessage("DORBEFEN_OPEROVERLAY_OPRC"),
                        Translation.GetTranslatedMessage("DORBEFEN_OPEROVERLAY_OPRN"),
                        Translation.GetTranslatedMessage("DORBEFEN_OPEROVERLAY_OPRS"),
                        "U_LineNum"
                    };
                    DataSelectorForm.OpenForm("OperOverlay",
                        itemEvent, true);
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }
    }
}
