/*
 * Creates and cleans up stock transfer drafts for a manufacturing order, and switches the
 * operation-properties grid on the order form. CreateStockTransfer loads the order from the open
 * form, keeps the stock component lines whose missing quantity exceeds on-hand stock, and adds one
 * draft flagged U_FromProduction = "Y" before opening it. DeleteTemporaryDrafts finds drafts
 * carrying that flag for the chosen object type and removes them one at a time.
 * PropertiesForOperationOpen writes the grid rows back to @DORBEFEN_MOR13, refills the operation
 * combo box and reloads the grid for the selected routing operation, all while the form is frozen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbobsCOM;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.Core.Translations;
using ItemUtils = CylaLia.Core.DI.Tools.ItemUtils;


namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    partial class ManufacturingOrderContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// request picks the object type searched for: transfer requests when true, stock transfers
        /// otherwise. Every exception is caught and shown on the status bar, so nothing is thrown
        /// to the caller.
        /// </summary>
        internal static void DeleteTemporaryDrafts(bool request = false)
        {
            try
            {
                var drafts = new List<int>();
                var qm = new QueryManager();
                qm.SimpleTableName = "ODRF";
                qm.SetSimpleResultFields(new[] { "DocEntry" });
                qm.SetSimpleWhereFields(new[] { "ObjType", "U_FromProduction", "DataSource" });
                // The three values after the first argument bind in order to the three where
                // fields: ObjType, U_FromProduction = "Y" and DataSource = "O".
                using (var rs = qm.ExecuteSimpleParameters(string.Empty, (request ? ((int)BoObjectTypes.oInventoryTransferRequest).ToString() : ((int)BoObjectTypes.oStockTransfer).ToString()), "Y", "O"))
                {
                    // i holds the record count once. MoveNext advances the recordset after each
                    // DocEntry is read.
                    for (int i = rs.RecordCount, j = 0; j < i; j++)
                    {
                        drafts.Add(rs.Fields.Item("DocEntry").Value);
                        rs.MoveNext();
                    }
                }
                // When nothing matches, the method returns before any company object is fetched.
                if (drafts.Count == 0)
                    return;

                var company = ConnectionHolder.GetCompany(string.Empty);
                // One oStockTransferDraft object is reused for every key in both modes. GetByKey
                // reloads it for each draft before Remove.
                StockTransfer target = company.GetBusinessObject(BoObjectTypes.oStockTransferDraft);
                foreach (var draftId in drafts)
                {
                    // Each draft has its own try, so a failed Remove or an exception on one draft
                    // is reported and the loop goes on to the next.
                    try
                    {
                        target.GetByKey(draftId);
                        if (target.Remove() != 0)
                        {
                            var errorMsg = company.GetLastErrorDescription();
                            ConnectionHolder.Application.SetStatusBarMessage($"DeleteTemporaryDrafts: {errorMsg}", BoMessageTime.bmt_Medium, true);
                        }
                    }
                    catch (Exception ex)
                    {
                        ConnectionHolder.Application.SetStatusBarMessage($"DeleteTemporaryDrafts: {ex}", BoMessageTime.bmt_Medium, true);
                    }
                }
            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.SetStatusBarMessage($"DeleteTemporaryDrafts: {ex}", BoMessageTime.bmt_Medium, true);
            }
        }


        /// <summary>
        /// The order is rebuilt from menuEvent.CurrentForm, so the order form has to be the current
        /// form.
        /// </summary>
        private static void CreateStockTransfer(PMenuEvent menuEvent, bool request = false)
        {
            var mor = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as API.Documents.ManufacturingOrder.IManufacturingOrder;
            (mor as API.Core.UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
            // A line is kept when U_Result - U_ActualQty is greater than the on-hand stock in the
            // line's warehouse and the item is a stock item. For example, Result 10, Actual 4 and
            // on hand 2 give 6 > 2, so the line is kept. The query is lazy, so both Count() and
            // the foreach run it again.
            var lines = mor.Items.Where(itm => (itm.U_Result - itm.U_ActualQty > ItemUtils.GetItemOnHand(string.Empty, itm.U_ItemCode, itm.U_WhsCode) && API.Tools.ItemUtils.IsStockItem(string.Empty, itm.U_ItemCode)));
            // When no line qualifies, control falls through to the "nothing to transfer" message
            // at the end.
            if (lines.Count() > 0)
            {
                StockTransfer target = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.oStockTransferDraft);
                target.UserFields.Fields.Item("U_RefNo").Value = mor.DocNum;
                bool branchEnabled = ItemUtils.BrancheEnabled(string.Empty);
                var warehouse = string.Empty;
                var defSeries = 0;
                // branch stays -1 when branches are disabled, and it is passed that way to the
                // series lookup.
                var branch = -1;
                var series = 0;
                if (branchEnabled)
                {
                    branch = API.Tools.ItemUtils.GetMorBranchCode(string.Empty, mor.DocEntry);
                    warehouse = ItemUtils.GetDefaultItemWarehouseForBranch(string.Empty, branch);
                }
                else
                {
                    warehouse = ItemUtils.GetDefaultItemWarehouse(string.Empty);
                }
                // DocObjectCode decides what the draft becomes. The series is looked up for the
                // same object type and branch.
                if (!request)
                {
                    target.DocObjectCode = BoObjectTypes.oStockTransfer;
                    series = DocumentsHelper.GetDefaultSeriesForDocument(string.Empty, ((int)BoObjectTypes.oStockTransfer).ToString(), branch, ref defSeries);
                }
                else
                {
                    target.DocObjectCode = BoObjectTypes.oInventoryTransferRequest;
                    series = DocumentsHelper.GetDefaultSeriesForDocument(string.Empty, ((int)BoObjectTypes.oInventoryTransferRequest).ToString(), branch, ref defSeries);
                }
                target.Series = series;

                if (!string.IsNullOrEmpty(mor.U_SubcontractorCode))
                {
                    target.CardCode = mor.U_SubcontractorCode;
                }

                var trgtLines = target.Lines;
                // When no default warehouse is found, the header warehouses are left unset.
                if (!string.IsNullOrEmpty(warehouse))
                {
                    target.FromWarehouse = warehouse;
                    target.ToWarehouse = warehouse;
                }
                var quantityDecimalPrecision = ItemUtils.GetQuantity_Precision(string.Empty);
                foreach (var line in lines)
                {
                    // This check compares values rounded to quantity precision, so a line kept by
                    // the unrounded filter is skipped when rounding removes the difference. With
                    // precision 2, Actual 4.999 and Result 5.0001 both round to 5.00, so no line
                    // is written.
                    if (Math.Round(line.U_ActualQty, quantityDecimalPrecision) < Math.Round(line.U_Result, quantityDecimalPrecision))
                    {
                        trgtLines.ItemCode = line.U_ItemCode;
                        trgtLines.WarehouseCode = line.U_WhsCode;
                        trgtLines.UseBaseUnits = BoYesNoEnum.tYES;
                        var fromWhs = ItemUtils.GetDefaultWarehouseForItem(string.Empty, line.U_ItemCode);
                        // With branches enabled, an item default warehouse from another branch is
                        // replaced by the branch warehouse found above.
                        if (branchEnabled && ItemUtils.GetBranchCode(string.Empty, fromWhs) != branch)
                        {
                            fromWhs = warehouse;
                        }
                        trgtLines.FromWarehouseCode = fromWhs;
                        // The quantity is the rounded shortage minus on-hand stock. For Result 10,
                        // Actual 4 and on hand 2 it is 10 - 4 - 2 = 4, sent to the line's own
                        // warehouse.
                        trgtLines.Quantity = Math.Round(line.U_Result, quantityDecimalPrecision) - Math.Round(line.U_ActualQty, quantityDecimalPrecision) - ItemUtils.GetItemOnHand(string.Empty, line.U_ItemCode, line.U_WhsCode);
                        // The unit of measure entry comes from the item's IUoMEntry in OITM.
                        trgtLines.UoMEntry = QueryManager.ExecuteSimpleQuery<int>(string.Empty, "OITM", "IUoMEntry", "ItemCode", line.U_ItemCode);

                        trgtLines.UserFields.Fields.Item("U_LineNum").Value = line.U_LineNum;
                        trgtLines.UserFields.Fields.Item("U_DocEntry").Value = mor.DocEntry.ToString();
                        trgtLines.UserFields.Fields.Item("U_DocNum").Value = mor.DocNum.ToString();
                        trgtLines.UserFields.Fields.Item("U_ItemType").Value = "IT";
                        trgtLines.UserFields.Fields.Item("U_Revision").Value = line.U_Revision;
                        trgtLines.UserFields.Fields.Item("U_RevisionName").Value = API.Tools.ItemUtils.GetRevisionName(line.U_ItemCode, line.U_Revision, string.Empty);
                        // Add appends a new line after the one just filled, so the next iteration
                        // writes into a fresh line.
                        trgtLines.Add();
                    }
                }
                target.Comments = Translation.GetTranslatedMessage("TransferComponentsComments", mor.DocNum);
                // This flag is what DeleteTemporaryDrafts searches for.
                target.UserFields.Fields.Item("U_FromProduction").Value = "Y";
                // On failure, the DI error text is shown and no form is opened.
                if (target.Add() != 0)
                {
                    var errorMsg = ConnectionHolder.Company.GetLastErrorDescription();
                    ConnectionHolder.Application.SetStatusBarMessage(errorMsg, BoMessageTime.bmt_Medium, true);
                    return;
                }
                // GetNewObjectKey returns the key of the draft just added, which opens it in the
                // drafts form.
                var docEntry1 = ConnectionHolder.Company.GetNewObjectKey();
                ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_Drafts, string.Empty, docEntry1);
                var _resourceData = ConnectionHolder.Application.ResourceData;
                // The drafts form is retitled with the title of the form type chosen by request,
                // read from ResourceData.
                var formType = !request ? "940" : "1250000940";
                var inventoryTransferDraftName = _resourceData.GetFormInfo(formType).Title;
                ConnectionHolder.Application.Forms.ActiveForm.Title = inventoryTransferDraftName;
                return;
            }
            ConnectionHolder.Application.SetStatusBarMessage(Translation.GetTranslatedMessage("TransferComponentsNothingToTransfer"), BoMessageTime.bmt_Medium, true);
        }

        /// <summary>
        /// The row index comes from the clicked menu UID. Exceptions are not caught here, but the
        /// finally always unfreezes the form.
        /// </summary>
        void PropertiesForOperationOpen(PMenuEvent menuEvent)
        {
            try
            {
                menuEvent.CurrentForm.Freeze(true);
                var prodOrderOpDtable = menuEvent.CurrentForm.DataSources.DataTables.Item("OperPrpDT");
                var prodOrderPropDBDataSource = menuEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_MOR13");
                var selectedOprOprPropDS = menuEvent.CurrentForm.DataSources.UserDataSources.Item("OprOpPrpDS");

                // The menu UID has the form "<row>_MOOperProp". The row index selects the routing
                // operation in @DORBEFEN_MOR12.
                var selectedLn = Convert.ToInt32(menuEvent.MenuUID.Replace("_MOOperProp", string.Empty));
                var prodOrderOprDBDataSource = menuEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_MOR12");
                var rtgCode = prodOrderOprDBDataSource.GetValue("U_RtgCode", selectedLn).Trim();
                // Convert.ToInt32 throws if U_RtgOprCode is empty or not numeric.
                var rtgOprCode = Convert.ToInt32(prodOrderOprDBDataSource.GetValue("U_RtgOprCode", selectedLn).Trim());

                // Rows still in the grid belong to the operation shown before. They are copied
                // back into @DORBEFEN_MOR13 before clearing, otherwise their edits would be lost.
                if (prodOrderOpDtable.Rows.Count > 0)
                {
                    var cloumns = new List<string>
                    {
                        "U_PrpCode"
                        , "U_RtgCode"
                        , "U_OprCode"
                        , "U_RtgOprCode"
                    };
                    // The listed columns U_PrpCode, U_RtgCode, U_OprCode and U_RtgOprCode are
                    // passed with the copy, so the rows can be matched back to their operation.
                    DataTableDbDataSourceTools.CopyDataTableToDBDataSource(prodOrderOpDtable, prodOrderPropDBDataSource, cloumns);
                    prodOrderOpDtable.Rows.Clear();
                }

                var comboBox = (menuEvent.CurrentForm.Items.Item("operOPCbx").Specific) as ComboBox;

                // The combo box is rebuilt from scratch. Each operation with an U_OprCode becomes
                // an entry keyed by U_RtgOprCode and described by its operation name.
                UITools.ClearComboBox(comboBox, "0");

                var man = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as API.Documents.ManufacturingOrder.IManufacturingOrder;
                (man as API.Core.UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
                var values = man.RoutingOperations.Where(p => !string.IsNullOrEmpty(p.U_OprCode)).Select(p => new { code = p.U_RtgOprCode.ToString(), Name = API.Tools.ItemUtils.Technology.GetOperationName(string.Empty, p.U_OprCode) });
                foreach (var v in values)
                {
                    comboBox.ValidValues.Add(v.code, v.Name);
                }
                // Setting the bound user data source selects the chosen operation in the combo
                // box.
                selectedOprOprPropDS.Value = rtgOprCode.ToString();

                // These two values filter @DORBEFEN_MOR13, so only rows for this routing and
                // routing operation are copied into the grid.
                var dictionary = new Dictionary<string, string>();
                dictionary.Add("U_RtgCode", rtgCode);
                dictionary.Add("U_RtgOprCode", rtgOprCode.ToString());

                DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(prodOrderOpDtable, prodOrderPropDBDataSource, dictionary);

                // Clicking RtTab2 shows the tab that holds the refreshed grid.
                menuEvent.CurrentForm.Items.Item("RtTab2").Click(BoCellClickType.ct_Regular);
            }
            finally
            {
                menuEvent.CurrentForm.Freeze(false);
            }
        }
    }
}
