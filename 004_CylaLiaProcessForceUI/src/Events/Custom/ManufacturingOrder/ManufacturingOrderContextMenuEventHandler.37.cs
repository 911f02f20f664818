/*
 * Builds a stock transfer draft, or an inventory transfer request draft, from the manufacturing
 * order in the current form, then opens that draft for the user. The draft has one line for each
 * stock component whose planned quantity still exceeds the quantity already issued. The draft is
 * flagged with U_FromProduction "Y". DeleteTemporaryDrafts later searches for that flag, together
 * with the document type and data source, to remove such drafts in bulk. When the DI API reports a
 * failed add or remove, the error goes to the status bar.
 */
using CylaLia.Core.Auxiliary.Constants;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Helpers;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Constants;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Documents.ReceiptFromProduction;
using CylaLia.ProcessForce.API.Documents.ReportFromStation;
using CylaLia.ProcessForce.API.Documents.ReportLaborTime;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.ReceiptFromProduction;
using CylaLia.ProcessForce.UI.Forms.MOHelpers;
using CylaLia.ProcessForce.UI.Forms.Shared.ActivityDetailsReport;
using PostSharp.Patterns.Diagnostics;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    [EnableEvent(PF_UDO.MANUFACTURING_ORDER_OBJECT_NAME)]
    class ManufacturingOrderContextMenuEventHandler : ApplicationContextMenuEvent

    {
        /// <summary>
        /// With request false the draft becomes a stock transfer, and with request true it becomes
        /// an inventory transfer request. Both are built on the same draft business object.
        /// </summary>
        private static void CreateStockTransferAll(PMenuEvent menuEvent, bool request = false)
        {
            // The order is read from the values held by the current form, not loaded from the
            // database by key.
            IManufacturingOrder mor = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
            (mor as API.Core.UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
            // Where is lazy, so Count and the loop below each run this filter again, stock-item
            // lookup included. For example, U_Result 10 and U_ActualQty 4 leave 6 still to
            // transfer, so the component is kept.
            var components = mor.Items.Where(itm => itm.U_Result - itm.U_ActualQty > 0 &&
                                                    API.Tools.ItemUtils.IsStockItem("", itm.U_ItemCode));
            if (components.Count() > 0)
            {
                // A draft object is used and DocObjectCode decides which document type it stands
                // for. The header U_RefNo takes the order's DocNum.
                StockTransfer oST = (StockTransfer)ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.oStockTransferDraft);
                oST.UserFields.Fields.Item("U_RefNo").Value = mor.DocNum;
                // morBranchCode stays -1 when branches are off, and that value is still passed to
                // the series lookup below.
                int defaultBranch = 0, morBranchCode = -1, series = 0;
                if (!request)
                {
                    oST.DocObjectCode = BoObjectTypes.oStockTransfer;
                }
                else
                {
                    oST.DocObjectCode = BoObjectTypes.oInventoryTransferRequest;
                }
                // A subcontractor on the order becomes the business partner of the transfer.
                if (!string.IsNullOrEmpty(mor.U_SubcontractorCode))
                {
                    oST.CardCode = mor.U_SubcontractorCode;
                }

                StockTransfer_Lines Lines = (StockTransfer_Lines)oST.Lines;
                // Whether branches are enabled decides where the fallback warehouse comes from:
                // the order's branch or the company default.
                bool branchesEnabled = CylaLia.Core.DI.Tools.ItemUtils.BrancheEnabled("");
                string defaultItemWarehouse = string.Empty;
                if (branchesEnabled)
                {
                    morBranchCode = API.Tools.ItemUtils.GetMorBranchCode("", mor.DocEntry);
                    defaultItemWarehouse = CylaLia.Core.DI.Tools.ItemUtils.GetDefaultItemWarehouseForBranch("", morBranchCode);
                }
                else
                {
                    defaultItemWarehouse = CylaLia.Core.DI.Tools.ItemUtils.GetDefaultItemWarehouse("");
                }
                if (!request)
                {
                    oST.DocObjectCode = BoObjectTypes.oStockTransfer;
                    // The default series is found from the document kind code and the order
                    // branch. defaultBranch is passed by ref so the helper can fill it in.
                    series = DocumentsHelper.GetDefaultSeriesForDocument("", "67", morBranchCode, ref defaultBranch);
                }
                else
                {
                    oST.DocObjectCode = BoObjectTypes.oInventoryTransferRequest;
                    series = DocumentsHelper.GetDefaultSeriesForDocument("", "1250000001", morBranchCode, ref defaultBranch);
                }
                oST.Series = series;
                // The header warehouses are set only when a default warehouse was found. Otherwise
                // they are left as the object creates them.
                if (!String.IsNullOrEmpty(defaultItemWarehouse))
                {
                    oST.FromWarehouse = defaultItemWarehouse;
                    oST.ToWarehouse = defaultItemWarehouse;
                }
                // Quantities are compared after rounding to the configured precision, so
                // differences too small to show are ignored. For example, with decLen 2, Result
                // 5.004 and Actual 5.001 both round to 5.00 and no line is written, even though
                // the raw filter kept the item.
                int decLen = UnitConverter.GetQuantityDecimalPrecision(String.Empty);
                foreach (var item in components)
                {
                    if (Math.Round(item.U_ActualQty, decLen) < Math.Round(item.U_Result, decLen))
                    {
                        Lines.ItemCode = item.U_ItemCode;
                        Lines.WarehouseCode = item.U_WhsCode;
                        Lines.UseBaseUnits = BoYesNoEnum.tYES;

                        string warehouse = CylaLia.Core.DI.Tools.ItemUtils.GetDefaultWarehouseForItem("", item.U_ItemCode);
                        // If the item's default warehouse lies in a different branch from the
                        // order, the order branch's default warehouse takes its place.
                        if (branchesEnabled && CylaLia.Core.DI.Tools.ItemUtils.GetBranchCode("", warehouse) != morBranchCode)
                        {
                            warehouse = defaultItemWarehouse;
                        }
                        Lines.FromWarehouseCode = warehouse;
                        // Worked example: Result 10.004 and Actual 3.5 round to 10.00 and 3.50, so
                        // the line quantity is 6.50 in base units.
                        Lines.Quantity = Math.Round(item.U_Result, decLen) - Math.Round(item.U_ActualQty, decLen); ;

                        // Every value starts at -1, so an item with no OITM row keeps -1 for all
                        // of them.
                        int iUoMEntry = -1;
                        int nUoMEntry = -1;
                        int UomGroupEntry = -1;
                        int pUoMEntry = -1;
                        int sUoMEntry = -1;
                        CylaLia.Core.DI.Database.QueryManager Qm = new Core.DI.Database.QueryManager();
                        Qm.SimpleTableName = "OITM";
                        Qm.SetSimpleResultFields(new string[] { "IUoMEntry", "INUoMEntry", "UgpEntry", "PUoMEntry", "SUoMEntry" });
                        Qm.SetSimpleWhereFields(new string[] { "ItemCode" });
                        using (var recordset = Qm.ExecuteSimpleParameters("", item.U_ItemCode))
                        {
                            if (recordset.RecordCount > 0)
                            {
                                iUoMEntry = recordset.Fields.Item("IUoMEntry").Value;
                                nUoMEntry = recordset.Fields.Item("INUoMEntry").Value;
                                UomGroupEntry = recordset.Fields.Item("UgpEntry").Value;
                                pUoMEntry = recordset.Fields.Item("PUoMEntry").Value;
                                sUoMEntry = recordset.Fields.Item("SUoMEntry").Value;
                            }
                        }
                        // The inventory UoM is used only when the item belongs to a UoM group and
                        // has no INUoMEntry, PUoMEntry or SUoMEntry above zero. For example, group
                        // 5 with all three at 0 uses IUoMEntry. In every other case, including an
                        // item that was not found, INUoMEntry is used.
                        if (UomGroupEntry != -1 && nUoMEntry <= 0 && pUoMEntry <= 0 && sUoMEntry <= 0)
                        {
                            Lines.UoMEntry = iUoMEntry;
                        }
                        else
                        {
                            Lines.UoMEntry = nUoMEntry;
                        }

                        // The measure unit text comes from the item's InvntryUom, looked up by a
                        // separate query.
                        Lines.MeasureUnit = QueryManager.ExecuteSimpleQuery<string>("", "OITM", "InvntryUom", "ItemCode", item.U_ItemCode);
                        // These user fields tie each line back to the order line, the order
                        // DocEntry and DocNum, and the component revision.
                        Lines.UserFields.Fields.Item("U_LineNum").Value = item.U_LineNum;
                        Lines.UserFields.Fields.Item("U_DocEntry").Value = mor.DocEntry.ToString();
                        Lines.UserFields.Fields.Item("U_DocNum").Value = mor.DocNum.ToString();
                        Lines.UserFields.Fields.Item("U_ItemType").Value = "IT";
                        Lines.UserFields.Fields.Item("U_Revision").Value = item.U_Revision;
                        Lines.UserFields.Fields.Item("U_RevisionName").Value = CylaLia.ProcessForce.API.Tools.ItemUtils.GetRevisionName(item.U_ItemCode, item.U_Revision, "");
                        // Add starts a new line, so the next component fills a fresh row and does
                        // not overwrite this one.
                        Lines.Add();
                    }
                }

                oST.Comments = Translation.GetTranslatedMessage("TransferComponentsComments", mor.DocNum);
                oST.UserFields.Fields.Item("U_FromProduction").Value = "Y";
                // A non-zero result means the DI API rejected the draft. Its last error
                // description is shown instead.
                var addResult = oST.Add();
                if (addResult != 0)
                {
                    string sError = ConnectionHolder.Company.GetLastErrorDescription();
                    ConnectionHolder.Application.SetStatusBarMessage(sError, BoMessageTime.bmt_Medium, true);
                }
                else
                {
                    // The new draft's key opens it in the Drafts form. The window that is active
                    // right after opening is then given the title of the form resource that
                    // matches the document kind.
                    string key = ConnectionHolder.Company.GetNewObjectKey();
                    ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_Drafts, "", key);
                    var resourceData = CylaLia.Core.Connection.ConnectionHolder.Application.ResourceData;
                    var formId = !request ? "940" : "1250000940";
                    var activeFormTitle = resourceData.GetFormInfo(formId).Title;
                    ConnectionHolder.Application.Forms.ActiveForm.Title = activeFormTitle;
                }
            }
            else
            {
                ConnectionHolder.Application.SetStatusBarMessage(Translation.GetTranslatedMessage("TransferComponentsNothingToTransfer"), BoMessageTime.bmt_Medium, true);
            }
        }

        /// <summary>
        /// Removes every open draft of the chosen transfer type whose U_FromProduction is "Y",
        /// whichever order it came from.
        /// </summary>
        internal static void DeleteTemporaryDrafts(bool request = false)
        {
            try
            {
                List<int> draftsToDelete = new List<int>();
                QueryManager queryManager = new QueryManager();
                queryManager.SimpleTableName = "ODRF";
                queryManager.SetSimpleResultFields(new string[] { "DocEntry" });
                queryManager.SetSimpleWhereFields(new string[] { "ObjType", "U_FromProduction", "DataSource" });

                // The parameters match the where fields in order: ObjType as the numeric object
                // type, U_FromProduction "Y", and DataSource "O".
                using (var recordset = queryManager.ExecuteSimpleParameters("", request ? ((int)BoObjectTypes.oInventoryTransferRequest).ToString() : ((int)BoObjectTypes.oStockTransfer).ToString(), "Y", "O"))
                {
                    // All keys are collected first and the recordset is disposed before any draft
                    // is removed.
                    for (int i = recordset.RecordCount, j = 0; j < i; j++)
                    {
                        draftsToDelete.Add(recordset.Fields.Item("DocEntry").Value); recordset.MoveNext();
                    }
                }

                if (draftsToDelete.Count == 0)
                    return;

                var company = ConnectionHolder.GetCompany();


                // A single draft object is reused and repositioned with GetByKey for each key.
                StockTransfer draft = company.GetBusinessObject(BoObjectTypes.oStockTransferDraft) as StockTransfer;
                foreach (int i in draftsToDelete)
                {
                    // Each removal has its own try, so one failing draft does not stop the rest
                    // from being removed.
                    try
                    {
                        draft.GetByKey(i);
                        if (draft.Remove() != 0)
                        {
                            string error = company.GetLastErrorDescription();
                            ConnectionHolder.Application.SetStatusBarMessage($"DeleteTemporaryDrafts: {error}", BoMessageTime.bmt_Medium, true);
                        }
                    }
                    catch (Exception e)
                    {
                        ConnectionHolder.Application.SetStatusBarMessage($"DeleteTemporaryDrafts: {e}", BoMessageTime.bmt_Medium, true);
                    }
                }

            }
            catch (Exception e)
            {
                // Failures in the query or in getting the company are also shown on the status bar
                // instead of being thrown.
                ConnectionHolder.Application.SetStatusBarMessage($"DeleteTemporaryDrafts: {e}", BoMessageTime.bmt_Medium, true);
            }
        }
    }
}
