/*
 * Helpers for the manufacturing order context menu: a lookup of whether an item has an entry in
 * the @DORBEFEN_OSIT table, a save/restore pair for the operation resource grid, and the creation
 * of a draft stock transfer or transfer request for components not yet fully issued.
 * SaveCurrentOperationsData fills the ref flag and three codes that LoadCurrentOperationsData
 * takes, so the grid is restored only when the save found rows. Both go through the
 * @DORBEFEN_MOR16 DB data source and release every COM object they obtain in a finally block.
 * CreateStockTransferAll reads the order from the current form, builds one transfer line per
 * outstanding stock component, adds the draft and opens it.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using CylaLia.Core.Connection;
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
    using CylaLia.ProcessForce.API.Tools;
    using SAPbobsCOM;
    using SAPbouiCOM;
    using BoObjectTypes = SAPbobsCOM.BoObjectTypes;
    using Form = SAPbouiCOM.Form;
    using ItemUtils = CylaLia.ProcessForce.API.Tools.ItemUtils;

    internal partial class ManufacturingOrderContextMenuEventHandler : ApplicationContextMenuEvent
    {
        private bool SubstituteEntryExists(string itemCode)
        {
            var queryManager = new QueryManager
            {
                SimpleTableName = "@DORBEFEN_OSIT"
            };
            queryManager.SetSimpleResultFields(new[] { "Code" });
            queryManager.SetSimpleWhereFields(new[] { "Code" });

            using (var mrs = queryManager.ExecuteSimpleParameters("", itemCode))
            {
                if (mrs.RecordCount == 0) return false;

                // A row whose Code comes back empty is treated the same as no row.
                if (string.IsNullOrEmpty(mrs.Fields.Item("Code").Value.ToString())) return false;
            }

            return true;
        }

        private void SaveCurrentOperationsData(Form form, ref bool copy, ref string currentRoutingCode,
            ref string currentOperationCode, ref string currentRoutingOperationCode)
        {
            var dataSource = form.DataSources;
            var dbDataSources = dataSource.DBDataSources;
            var morBDbDataSource = dbDataSources.Item("@DORBEFEN_MOR16");

            var dataTables = dataSource.DataTables;
            var oprRscGrd = dataTables.Item("OprRscGrdDT");
            var rows = oprRscGrd.Rows;

            try
            {
                copy = rows.Count > 0;
                currentRoutingCode = "";
                currentOperationCode = "";
                currentRoutingOperationCode = "";
                var columnNameList = new List<string>(1);
                if (copy)
                {
                    // The routing, operation and routing-operation codes are taken from the first
                    // row only.
                    currentRoutingCode = oprRscGrd.GetValue("U_RtgCode", 0).ToString();
                    currentOperationCode = oprRscGrd.GetValue("U_OprCode", 0).ToString();
                    currentRoutingOperationCode = oprRscGrd.GetValue("U_RtgOprCode", 0).ToString();

                    // These three code columns are passed to the copy helper as a column list. On
                    // load, the same three columns are filled from the saved first-row values.
                    columnNameList = new List<string>(1) { "U_RtgCode", "U_OprCode", "U_RtgOprCode" };
                    DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprRscGrd, morBDbDataSource, columnNameList, "");
                }
            }
            finally
            {
                // Released in reverse order of acquisition, also when the copy throws.
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(oprRscGrd);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(morBDbDataSource);
                Memory.ReleaseComObject(dbDataSources);
                Memory.ReleaseComObject(dataSource);
            }
        }

        /// <summary>
        /// Rebuilds the resource grid from the data source filled by SaveCurrentOperationsData,
        /// using the values it returned through its ref parameters.
        /// </summary>
        private void LoadCurrentOperationsData(Form form, bool copy, string currentRoutingCode,
            string currentOperationCode, string currentRoutingOperationCode)
        {
            var dataSource = form.DataSources;
            var dbDataSources = dataSource.DBDataSources;
            var morBDbDataSource = dbDataSources.Item("@DORBEFEN_MOR16");

            var dataTables = dataSource.DataTables;
            var oprRscGrd = dataTables.Item("OprRscGrdDT");
            var rows = oprRscGrd.Rows;
            try
            {
                if (copy)
                {
                    var fillValues = new Dictionary<string, string>(1)
                    {
                        {"U_RtgCode", currentRoutingCode},
                        {"U_OprCode", currentOperationCode},
                        {"U_RtgOprCode", currentRoutingOperationCode}
                    };

                    // Rows are cleared first, so the grid holds only what is copied back from the
                    // data source.
                    rows.Clear();
                    DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(oprRscGrd, morBDbDataSource, fillValues, null);

                    // Recomputes the grid's dynamic resource columns after the raw copy.
                    ManufacturingOrderEventHandler.FillDynamiclyResourceGrid(oprRscGrd);

                    // A form in OK mode is moved to update mode so the rebuilt grid is treated as
                    // a change to be saved.
                    if (form.Mode == BoFormMode.fm_OK_MODE)
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
            finally
            {
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(oprRscGrd);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(morBDbDataSource);
                Memory.ReleaseComObject(dbDataSources);
                Memory.ReleaseComObject(dataSource);
            }
        }

        private static void CreateStockTransferAll(PMenuEvent menuEvent, bool request = false)
        {
            // The manufacturing order object is filled from the open form, so unsaved form values
            // are used.
            var pf = UdoFactoryClass.CreateDocument("", ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
            (pf as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);

            // Keeps stock items whose planned result exceeds the issued quantity, for example
            // Result 10 and ActualQty 7 leave 3.
            var componentLeft = pf.Items.Where(itm => itm.U_Result - itm.U_ActualQty > 0 && ItemUtils.IsStockItem("", itm.U_ItemCode));
            if (componentLeft.Count() > 0)
            {

                // The object is created as a draft. DocObjectCode decides whether the draft is a
                // stock transfer or an inventory transfer request.
                var transfer = (StockTransfer)ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.oStockTransferDraft);
                transfer.UserFields.Fields.Item("U_RefNo").Value = pf.DocNum;
                int warehouseType = 0;
                int branchCode = -1;
                int docSeries = 0;
                if (request == false)
                    transfer.DocObjectCode = BoObjectTypes.oStockTransfer;
                else
                    transfer.DocObjectCode = BoObjectTypes.oInventoryTransferRequest;

                if (!string.IsNullOrEmpty(pf.U_SubcontractorCode))
                    transfer.CardCode = pf.U_SubcontractorCode;

                var lines = transfer.Lines;
                var branchEnabled = global::CylaLia.Core.DI.Tools.ItemUtils.BrancheEnabled("");
                var defaultItemWhs = string.Empty;

                if (branchEnabled)
                {
                    // With branches enabled, the branch comes from the order and picks the default
                    // warehouse. Otherwise branchCode stays -1 for the series lookup.
                    branchCode = ItemUtils.GetMorBranchCode("", pf.DocEntry);
                    defaultItemWhs = global::CylaLia.Core.DI.Tools.ItemUtils.GetDefaultItemWarehouseForBranch("", branchCode);
                }
                else
                {
                    defaultItemWhs = global::CylaLia.Core.DI.Tools.ItemUtils.GetDefaultItemWarehouse("");
                }

                // The default series is looked up by the object type code of the chosen document,
                // together with the branch code.
                if (request == false)
                {
                    transfer.DocObjectCode = BoObjectTypes.oStockTransfer;
                    docSeries = DocumentsHelper.GetDefaultSeriesForDocument("", 67.ToString(), branchCode, ref warehouseType);
                }
                else
                {
                    transfer.DocObjectCode = BoObjectTypes.oInventoryTransferRequest;
                    docSeries = DocumentsHelper.GetDefaultSeriesForDocument("", 1250000001.ToString(), branchCode, ref warehouseType);
                }

                transfer.Series = docSeries;

                //Header Warehouse
                if (!string.IsNullOrEmpty(defaultItemWhs))
                {
                    transfer.FromWarehouse = defaultItemWhs;
                    transfer.ToWarehouse = defaultItemWhs;
                }
                int decimals = global::CylaLia.Core.DI.Tools.ItemUtils.GetQuantity_Precision(string.Empty);
                foreach (var item in componentLeft)
                {
                    // Compares the quantities after rounding to the quantity precision. With 2
                    // decimals, Result 5.004 and ActualQty 5.001 both round to 5.00, so this line
                    // is skipped even though the filter above kept it.
                    if (Math.Round(item.U_ActualQty, decimals) < Math.Round(item.U_Result, decimals))
                    {
                        lines.ItemCode = item.U_ItemCode;
                        lines.WarehouseCode = item.U_WhsCode;
                        lines.UseBaseUnits = SAPbobsCOM.BoYesNoEnum.tYES;
                        // Each line's source warehouse is the item's default, replaced by the
                        // branch default when that warehouse belongs to another branch.
                        string warehouse = global::CylaLia.Core.DI.Tools.ItemUtils.GetDefaultWarehouseForItem("", item.U_ItemCode);
                        if (branchEnabled && global::CylaLia.Core.DI.Tools.ItemUtils.GetBranchCode("", warehouse) != branchCode)
                            warehouse = defaultItemWhs;
                        lines.FromWarehouseCode = warehouse;
                        // The quantity is the rounded difference, for example 10.00 − 7.25 = 2.75,
                        // expressed in the item's inventory unit from OITM.
                        lines.Quantity = Math.Round(item.U_Result, decimals) - Math.Round(item.U_ActualQty, decimals);
                        lines.UoMEntry = QueryManager.ExecuteSimpleQuery<int>("", "OITM", "IUoMEntry", "ItemCode", item.U_ItemCode);
                        lines.MeasureUnit = QueryManager.ExecuteSimpleQuery<string>("", "OITM", "InvntryUom", "ItemCode", item.U_ItemCode);
                        // These user fields link each transfer line back to the order line, the
                        // order and the item revision.
                        lines.UserFields.Fields.Item("U_LineNum").Value =
                            item.U_LineNum;
                        lines.UserFields.Fields.Item("U_DocEntry").Value =
                            pf.DocEntry.ToString();
                        lines.UserFields.Fields.Item("U_DocNum").Value =
                            pf.DocNum.ToString();
                        lines.UserFields.Fields.Item("U_ItemType").Value = "IT";
                        lines.UserFields.Fields.Item("U_Revision").Value = item.U_Revision;
                        lines.UserFields.Fields.Item("U_RevisionName").Value =
                            ItemUtils.GetRevisionName(item.U_ItemCode, item.U_Revision, "");
                        // Add commits the current line and positions the collection on a new line
                        // for the next item.
                        lines.Add();

                    }
                }

                transfer.Comments = global::CylaLia.Core.Translations.Translation.GetTranslatedMessage("TransferComponentsComments", pf.DocNum);
                transfer.UserFields.Fields.Item("U_FromProduction").Value =
                                                    "Y";
                // A return value of 0 means the draft was added. The draft form is then opened by
                // its new key and given the title of the transfer or request form.
                if (transfer.Add() == 0)
                {
                    string newKey = ConnectionHolder.Company.GetNewObjectKey();
                    ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_Drafts, "",
                        newKey);
                    var rsc = ConnectionHolder.Application.ResourceData;
                    string id = request == false ? "940" : "1250000940";
                    string caption = rsc.GetFormInfo(id).Title;
                    ConnectionHolder.Application.Forms.ActiveForm.Title = caption;


                }
                else
                {
                    // On failure the company's last error text is shown in the status bar, and no
                    // form is opened.
                    string errMsg = ConnectionHolder.Company.GetLastErrorDescription();
                    ConnectionHolder.Application.SetStatusBarMessage(errMsg, BoMessageTime.bmt_Medium, true);

                }

                // Only the objects created in this branch are released.
                Memory.ReleaseComObject(lines);
                Memory.ReleaseComObject(transfer);
            }
            else
            {
                // Shown when no stock component has a remaining quantity, and no document is
                // created.
                ConnectionHolder.Application.SetStatusBarMessage(
                   global::CylaLia.Core.Translations.Translation.GetTranslatedMessage(
                       "TransferComponentsNothingToTransfer"),
                   BoMessageTime.bmt_Medium, true);
            }
        }
    }
}
