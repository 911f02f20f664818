/*
 * Builds inventory transfer drafts from a manufacturing order and maintains the routing-operation
 * properties view of the order form. Both static methods load the order from the open form and
 * keep only stock items that still need material. They fill a stock transfer draft, or a transfer
 * request draft, with one line per item and add it. They then open it in the drafts form under the
 * matching title and delete the stored draft record. The instance method first writes pending
 * property rows back to their DB data source, then rebuilds the operation combo and loads the
 * properties of the chosen operation.
 */
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Helpers;
using CylaLia.ProcessForce.API.Includes;
using CylaLia.ProcessForce.API.Tools;
using SAPbobsCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.Database;
using CylaLia.ProcessForce.Utils.Exceptions;
using CylaLia.ProcessForce.UI.Resources.ManufacturingOrder;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.Config;
using IDGenerator = CylaLia.ProcessForce.API.Core.IDGenerator;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Localization;
using Menus = CylaLia.ProcessForce.UI.Resources.Menus;
using CylaLia.ProcessForce.UI.Helpers;
using CylaLia.ProcessForce.Logging;
using CylaLia.ProcessForce.Kernel;
using CylaLia.ProcessForce.UI.Tools;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using ItemUtils = CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events.MenuInfo;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    /// <summary>
    /// The attribute ties the handler's event registration to the manufacturing order object key.
    /// </summary>
    [EnableEvent("DORBEFEN_ManufacOrd")]
    internal class ManufacturingOrderContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Requests the full outstanding quantity of every stock component. With request false the
        /// draft becomes a stock transfer, and with true a transfer request. Stock already in the
        /// target warehouse is ignored here, unlike in CreateStockTransfer.
        /// </summary>
        private static void CreateStockTransferAll(PMenuEvent menuEvent, bool request = false)
        {
            // The order starts empty and is filled from the current form, so values shown on the
            // form are used, including ones not yet saved.
            IManufacturingOrder mor = UdoFactoryClass.CreateDocument("", ObjectTypes.ManufacturingOrder) as IManufacturingOrder;

            (mor as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);

            // Keeps rows whose planned quantity exceeds the issued quantity and whose item is a
            // stock item. Non-stock items and fully issued rows never produce lines.
            IEnumerable<IManufacturingOrderItems> _MorItems = from itm in mor.Items where (itm.U_Result - itm.U_ActualQty > 0) && ItemUtils.IsStockItem("", itm.U_ItemCode) select itm;

            // With no qualifying row, no draft is built and only the status-bar message at the end
            // is shown.
            if (_MorItems.Count() > 0)
            {
                // The company is accessed dynamically, so members of the business object below are
                // resolved at run time.
                dynamic company = ConnectionHolder.Company;
                dynamic stockTransfer = company.GetBusinessObject(BoObjectTypes.oStockTransferDraft);

                // U_RefNo carries the order's document number on the transfer header.
                stockTransfer.UserFields.Fields.Item("U_RefNo").Value = mor.DocNum;
                int firstSeries = 0;
                // -1 is kept as the branch code when branches are disabled and is passed unchanged
                // to the series lookup.
                int branchCode = -1;
                int defSeries = 0;

                if (request == false)
                {
                    stockTransfer.DocObjectCode = BoObjectTypes.oStockTransfer;
                }
                else
                {
                    stockTransfer.DocObjectCode = BoObjectTypes.oInventoryTransferRequest;
                }
               
                // A subcontractor code on the order becomes the transfer's business partner;
                // otherwise no card code is set.
                if (!string.IsNullOrEmpty(mor.U_SubcontractorCode))
                {
                    stockTransfer.CardCode = mor.U_SubcontractorCode;
                }

                var lns = stockTransfer.Lines;

                bool isBranchEnabled = ItemUtils.BrancheEnabled("");
                string trasnferWarehouseCode = string.Empty;

                // With branches enabled, the fallback warehouse is the default one of the order's
                // branch; otherwise it is the company-wide default item warehouse.
                if (isBranchEnabled)
                {
                    branchCode = CylaLia.ProcessForce.API.Tools.ItemUtils.GetMorBranchCode("", mor.DocEntry);
                    trasnferWarehouseCode = ItemUtils.GetDefaultItemWarehouseForBranch("", branchCode);
                }
                else
                {
                    trasnferWarehouseCode = ItemUtils.GetDefaultItemWarehouse("");
                }

                // The object code is set again here together with the numbering series, which is
                // looked up for the same object type and the order's branch.
                if (!request)
                {
                    stockTransfer.DocObjectCode = BoObjectTypes.oStockTransfer;
                    defSeries = CylaLia.Core.DI.Tools.DocumentsHelper.GetDefaultSeriesForDocument("", ((int)BoObjectTypes.oStockTransfer).ToString(), branchCode, ref firstSeries);
                }
                else
                {
                    stockTransfer.DocObjectCode = BoObjectTypes.oInventoryTransferRequest;
                    defSeries = CylaLia.Core.DI.Tools.DocumentsHelper.GetDefaultSeriesForDocument("", ((int)BoObjectTypes.oInventoryTransferRequest).ToString(), branchCode, ref firstSeries);
                }

                stockTransfer.Series = defSeries;

                // Header warehouses are set only when a fallback warehouse was found, and both
                // sides get the same code.
                if (!string.IsNullOrEmpty(trasnferWarehouseCode))
                {
                    stockTransfer.FromWarehouse = trasnferWarehouseCode;
                    stockTransfer.ToWarehouse = trasnferWarehouseCode;
                }

                var quantityDecimalPrecision = CylaLia.ProcessForce.API.Tools.UnitConverter.GetQuantityDecimalPrecision(string.Empty);

                foreach (var item in _MorItems)
                {
                    // Rounding to the quantity precision drops rows whose difference vanishes at
                    // that precision. With precision 2, 5.001 planned against 5 issued gives 5.00
                    // against 5.00, so no line is added.
                    if (Math.Round(item.U_ActualQty, quantityDecimalPrecision) < Math.Round(item.U_Result, quantityDecimalPrecision))
                    {
                        lns.ItemCode = item.U_ItemCode;

                        // The line's destination is the warehouse named on the order row.
                        lns.WarehouseCode = item.U_WhsCode;

                        lns.UseBaseUnits = BoYesNoEnum.tYES;

                        string fromWhs = ItemUtils.GetDefaultWarehouseForItem("", item.U_ItemCode);

                        // An item default warehouse that belongs to another branch is replaced by
                        // the branch fallback, so source and order stay in one branch.
                        if (isBranchEnabled && CylaLia.Core.DI.Tools.ItemUtils.GetBranchCode("", fromWhs) != branchCode)
                        {
                            fromWhs = trasnferWarehouseCode;
                        }

                        lns.FromWarehouseCode = fromWhs;

                        // Rounded planned quantity minus rounded issued quantity. For example,
                        // 10.004 planned and 3 issued at precision 2 gives 10.00 - 3.00 = 7.
                        lns.Quantity = Math.Round(item.U_Result, quantityDecimalPrecision) - Math.Round(item.U_ActualQty, quantityDecimalPrecision);

                        int iUomEntry = -1;
                        int inUomEntry = -1;
                        int ugpEntry = -1;
                        int pUomEntry = -1;
                        int sUomEntry = -1;

                        // Reads the item's unit-of-measure entries from the item master in a
                        // single query.
                        QueryManager itmQM = new QueryManager();
                        itmQM.SimpleTableName = "OITM";
                        itmQM.SetSimpleResultFields(new string[] { "IUoMEntry", "INUoMEntry", "UgpEntry", "PUoMEntry", "SUoMEntry" });
                        itmQM.SetSimpleWhereFields(new string[] { "ItemCode" });

                        using (var itmRecordSet = itmQM.ExecuteSimpleParameters("", new object[] { item.U_ItemCode }))
                        {
                            // If the item is not found, every entry stays -1.
                            if (itmRecordSet.RecordCount > 0)
                            {
                                iUomEntry = itmRecordSet.Fields.Item("IUoMEntry").Value;
                                inUomEntry = itmRecordSet.Fields.Item("INUoMEntry").Value;
                                ugpEntry = itmRecordSet.Fields.Item("UgpEntry").Value;
                                pUomEntry = itmRecordSet.Fields.Item("PUoMEntry").Value;
                                sUomEntry = itmRecordSet.Fields.Item("SUoMEntry").Value;                              
                            }
                        }
                        // An item with a unit group but no inventory, purchase or sales unit gets
                        // its IUoMEntry. All other cases, including a missing item where every
                        // entry is -1, use the inventory UoM entry.
                        if (ugpEntry != -1 && inUomEntry <= 0 && pUomEntry <= 0 && sUomEntry <= 0)
                        {
                            lns.UoMEntry = iUomEntry;
                        }
                        else
                        {
                            lns.UoMEntry = inUomEntry;
                        }

                        // The measure unit text is the item's inventory unit name, matching the
                        // quantity given in base units.
                        lns.MeasureUnit = QueryManager.ExecuteSimpleQuery<string>("", "OITM", "InvntryUom", "ItemCode", item.U_ItemCode);

                        // These user fields link each line back to the order row, order entry,
                        // order number and item revision.
                        lns.UserFields.Fields.Item("U_LineNum").Value = item.U_LineNum;
                        lns.UserFields.Fields.Item("U_DocEntry").Value = mor.DocEntry.ToString();
                        lns.UserFields.Fields.Item("U_DocNum").Value = mor.DocNum.ToString();
                        lns.UserFields.Fields.Item("U_ItemType").Value = "IT";
                        lns.UserFields.Fields.Item("U_Revision").Value = item.U_Revision;
                        lns.UserFields.Fields.Item("U_RevisionName").Value = ItemUtils.GetRevisionName(item.U_ItemCode, item.U_Revision);

                        // Lines.Add opens the next line, so the values set above stay on the line
                        // that was current before the call.
                        lns.Add();
                    }
                }

                stockTransfer.Comments = Translation.GetTranslatedMessage("TransferComponentsComments", mor.DocNum);

                // A nonzero result means the draft was not added, and the company's last error
                // text goes to the status bar.
                if (stockTransfer.Add() != 0)
                {
                    var errr = ConnectionHolder.Company.GetLastErrorDescription();
                    ConnectionHolder.Application.SetStatusBarMessage(errr, BoMessageTime.bmt_Medium, true);
                }
                else
                {
                    // The new key identifies the draft just added, and it is opened in the drafts
                    // form.
                    string NewObjectKey = ConnectionHolder.Company.GetNewObjectKey();
                    ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_Drafts, "", NewObjectKey);
                    var resData = ConnectionHolder.Application.ResourceData;

                    // The form type chosen by request supplies the title, so the drafts form reads
                    // as either a transfer or a transfer request.
                    string formUID = request == false ? "940" : "1250000940";
                    string title = resData.GetFormInfo(formUID).Title;

                    ConnectionHolder.Application.Forms.ActiveForm.Title = title;

                    // The stored draft is loaded by its new key and removed once the form is open.
                    // A failed removal is only reported and leaves the opened form in place.
                    stockTransfer.GetByKey(int.Parse(NewObjectKey));

                    if (stockTransfer.Remove() != 0)
                    {
                        var errr = ConnectionHolder.Company.GetLastErrorDescription();
                        ConnectionHolder.Application.SetStatusBarMessage(errr, BoMessageTime.bmt_Medium, true);
                    }
                }

            }
            else
            {
                ConnectionHolder.Application.SetStatusBarMessage(Translation.GetTranslatedMessage("TransferComponentsNothingToTransfer"), BoMessageTime.bmt_Medium, true);
            }
        }

        /// <summary>
        /// Works like CreateStockTransferAll but requests only what the target warehouse lacks. It
        /// subtracts the stock on hand in each row's warehouse from the outstanding quantity.
        /// </summary>
        private static void CreateStockTransfer(PMenuEvent menuEvent, bool request = false)
        {
            IManufacturingOrder mor = UdoFactoryClass.CreateDocument("", ObjectTypes.ManufacturingOrder) as IManufacturingOrder;

            (mor as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);

            // A row qualifies when its unrounded outstanding quantity exceeds on-hand stock in the
            // row warehouse. With 10 planned, 3 issued and 4 on hand, 7 > 4 keeps the row; with 8
            // on hand it is skipped.
            IEnumerable<IManufacturingOrderItems> _MorItems = from itm in mor.Items where (itm.U_Result - itm.U_ActualQty > ItemUtils.GetItemOnHand("", itm.U_ItemCode, itm.U_WhsCode)) && ItemUtils.IsStockItem("", itm.U_ItemCode) select itm;

            if (_MorItems.Count() > 0)
            {
                dynamic company = ConnectionHolder.Company;
                dynamic stockTransfer = (dynamic)company.GetBusinessObject(BoObjectTypes.oStockTransferDraft);

                stockTransfer.UserFields.Fields.Item("U_RefNo").Value = mor.DocNum;

                bool isBranchEnabled = ItemUtils.BrancheEnabled("");
                string transferWarehouseCode = string.Empty;
                int firstSeries = 0;
                int branchCode = -1;
                int defSeries = 0;

                if (isBranchEnabled)
                {
                    branchCode = CylaLia.ProcessForce.API.Tools.ItemUtils.GetMorBranchCode("", mor.DocEntry);
                    transferWarehouseCode = ItemUtils.GetDefaultItemWarehouseForBranch("", branchCode);
                }
                else
                {
                    transferWarehouseCode = ItemUtils.GetDefaultItemWarehouse("");
                }

                // The object code and the numbering series are both chosen from request in a
                // single step, using the order's branch, or -1 without branches.
                if (request == false)
                {
                    stockTransfer.DocObjectCode = BoObjectTypes.oStockTransfer;
                    defSeries = CylaLia.Core.DI.Tools.DocumentsHelper.GetDefaultSeriesForDocument("", ((int)BoObjectTypes.oStockTransfer).ToString(), branchCode, ref firstSeries);

                }
                else
                {
                    stockTransfer.DocObjectCode = BoObjectTypes.oInventoryTransferRequest;
                    defSeries = CylaLia.Core.DI.Tools.DocumentsHelper.GetDefaultSeriesForDocument("", ((int)BoObjectTypes.oInventoryTransferRequest).ToString(), branchCode, ref firstSeries);
                }

                stockTransfer.Series = defSeries;

                // The subcontractor code becomes the business partner when present.
                if (!string.IsNullOrEmpty(mor.U_SubcontractorCode))
                {
                    stockTransfer.CardCode = mor.U_SubcontractorCode;
                }

                var lns = stockTransfer.Lines;

                if (!string.IsNullOrEmpty(transferWarehouseCode))
                {
                    stockTransfer.FromWarehouse = transferWarehouseCode;
                    stockTransfer.ToWarehouse = transferWarehouseCode;
                }

                var quantityDecimalPrecision = CylaLia.ProcessForce.API.Tools.UnitConverter.GetQuantityDecimalPrecision(string.Empty);

                foreach (var item in _MorItems)
                {
                    if (Math.Round(item.U_ActualQty, quantityDecimalPrecision) < Math.Round(item.U_Result, quantityDecimalPrecision))
                    {
                        lns.ItemCode = item.U_ItemCode;

                        lns.WarehouseCode = item.U_WhsCode;

                        string fromWhs = ItemUtils.GetDefaultWarehouseForItem("", item.U_ItemCode);

                        // A default source warehouse from a different branch falls back to the
                        // branch warehouse, as in CreateStockTransferAll.
                        if (isBranchEnabled && CylaLia.Core.DI.Tools.ItemUtils.GetBranchCode("", fromWhs) != branchCode)
                        {
                            fromWhs = transferWarehouseCode;
                        }

                        lns.FromWarehouseCode = fromWhs;

                        // Rounded outstanding quantity minus on-hand stock. The earlier example
                        // gives (10.00 - 3.00) - 4 = 3. On-hand stock is read again here, not
                        // reused from the filter.
                        lns.Quantity = (Math.Round(item.U_Result, quantityDecimalPrecision) - Math.Round(item.U_ActualQty, quantityDecimalPrecision)) - ItemUtils.GetItemOnHand("", item.U_ItemCode, item.U_WhsCode);

                        // Every line uses the inventory UoM entry from the item master. No
                        // base-unit flag is set here, unlike in CreateStockTransferAll.
                        lns.UoMEntry = QueryManager.ExecuteSimpleQuery<int>("", "OITM", "INUoMEntry", "ItemCode", item.U_ItemCode);

                        lns.UserFields.Fields.Item("U_LineNum").Value = item.U_LineNum;
                        lns.UserFields.Fields.Item("U_DocEntry").Value = mor.DocEntry.ToString();
                        lns.UserFields.Fields.Item("U_DocNum").Value = mor.DocNum.ToString();
                        lns.UserFields.Fields.Item("U_ItemType").Value = "IT";
                        lns.UserFields.Fields.Item("U_Revision").Value = item.U_Revision;
                        lns.UserFields.Fields.Item("U_RevisionName").Value = ItemUtils.GetRevisionName(item.U_ItemCode, item.U_Revision);

                        lns.Add();
                    }
                }

                stockTransfer.Comments = Translation.GetTranslatedMessage("TransferComponentsComments", mor.DocNum);

                // Add, draft opening, retitling and draft removal follow the same sequence as in
                // CreateStockTransferAll.
                if (stockTransfer.Add() != 0)
                {
                    var errr = ConnectionHolder.Company.GetLastErrorDescription();
                    ConnectionHolder.Application.SetStatusBarMessage(errr, BoMessageTime.bmt_Medium, true);
                }
                else
                {
                    string NewObjectKey = ConnectionHolder.Company.GetNewObjectKey();
                    ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_Drafts, "", NewObjectKey);
                    var resData = ConnectionHolder.Application.ResourceData;

                    string formUID = request == false ? "940" : "1250000940";
                    string title = resData.GetFormInfo(formUID).Title;

                    ConnectionHolder.Application.Forms.ActiveForm.Title = title;

                    stockTransfer.GetByKey(int.Parse(NewObjectKey));

                    if (stockTransfer.Remove() != 0)
                    {
                        var errr = ConnectionHolder.Company.GetLastErrorDescription();
                        ConnectionHolder.Application.SetStatusBarMessage(errr, BoMessageTime.bmt_Medium, true);
                    }
                }

            }
            else
            {
                ConnectionHolder.Application.SetStatusBarMessage(Translation.GetTranslatedMessage("TransferComponentsNothingToTransfer"), BoMessageTime.bmt_Medium, true);
            }
        }

        /// <summary>
        /// Opens the properties of a routing operation chosen from the context menu. The menu UID
        /// carries the resource-operation row index before the suffix, so "3_MOOperProp" selects
        /// row 3.
        /// </summary>
        private void PropertiesForOperationOpen(PMenuEvent menuEvent)
        {
            try
            {
                // Freezing inside try lets finally unfreeze the form even when a lookup or
                // conversion throws, for example on a non-numeric menu UID prefix.
                menuEvent.CurrentForm.Freeze(true);
                DataTable dtPrp = menuEvent.CurrentForm.DataSources.DataTables.Item("OperPrpDT");
                DBDataSource dbMorOper = menuEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_MOR13");
                UserDataSource operNumUD = menuEvent.CurrentForm.DataSources.UserDataSources.Item("OprOpPrpDS");
                int sourceRowIndex = Convert.ToInt32(menuEvent.MenuUID.Replace("_MOOperProp", ""));
                var dbMorResOper = menuEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_MOR12");
                string routingCode = dbMorResOper.GetValue("U_RtgCode", sourceRowIndex).Trim();
                int routingOperationCode = Convert.ToInt32(dbMorResOper.GetValue("U_RtgOprCode", sourceRowIndex).Trim());

                // Rows still in the data table belong to the operation shown before. They are
                // written back to the DB data source by the four key fields and cleared, so their
                // edits are not lost when another operation is loaded.
                if (dtPrp.Rows.Count > 0)
                {
                    List<string> keys = new List<string>()
                    {
                        "U_PrpCode",
                        "U_RtgCode",
                        "U_OprCode",
                        "U_RtgOprCode"
                    };
                    DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dtPrp, dbMorOper, keys);
                    dtPrp.Rows.Clear();
                }

                // The combo is rebuilt from the order's routing operations. Only operations with
                // an operation code appear, keyed by their routing operation code.
                ComboBox cmbOperNum = menuEvent.CurrentForm.Items.Item("operOPCbx").Specific as ComboBox;
                UITools.ClearComboBox(cmbOperNum, "0", "");
                var mor = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                (mor as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
                
                foreach (var oper in from p in mor.RoutingOperations
                                     where !string.IsNullOrEmpty(p.U_OprCode)
                                     select new { code = p.U_RtgOprCode.ToString(), 
                                     Name = ItemUtils.Technology.GetOperationName(string.Empty,p.U_OprCode) })
                {
                    cmbOperNum.ValidValues.Add(oper.code, oper.Name);
                }

                // Selecting the clicked operation in the bound user data source makes the combo
                // show it.
                operNumUD.Value = routingOperationCode.ToString();

                Dictionary<string, string> Keys = new Dictionary<string, string>();
                Keys.Add("U_RtgCode", routingCode);
                Keys.Add("U_RtgOprCode", routingOperationCode.ToString());

                // Only property rows matching both the routing code and the routing operation code
                // of the clicked row are copied into the data table.
                DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(dtPrp, dbMorOper, Keys);

               // Clicking the tab brings the properties page into view after the data is loaded.
               var propTab = menuEvent.CurrentForm.Items.Item("RtTab2");
               propTab.Click();

            }
            finally
            {
                menuEvent.CurrentForm.Freeze(false);
            }
        }
    }
}
