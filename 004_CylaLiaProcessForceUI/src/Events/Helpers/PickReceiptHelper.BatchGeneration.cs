/*
 * Generates batch numbers for the required items that belong to the pick line selected on a pick
 * receipt form, and appends them as picked rows. GenerateBatches reads the selected row's LineNum
 * from the "dtPickItms" data table and takes the pick receipt object held for the form under
 * "pOrderUdo". For each batch-managed required item on that line with quantity still open, it
 * generates a batch result (or reuses one per item code), writes it into a picked-items row and
 * sets the form to update mode. It then passes the receipt to CopyPickItemsToBatchCreatorForm.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.API.Generators;
using CylaLia.ProcessForce.API.Tools;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    internal partial class PickReceiptHelper
    {
        [PostSharp.Patterns.Diagnostics.Log(AttributeExclude = false)]
        public static void GenerateBatches(SAPbouiCOM.Form frm, int selectedRow)
        {
            // Freezing here is paired with the unfreeze in finally, so the form is released even
            // if an exception escapes.
            frm.Freeze(true);

            try
            {
                var dtItems = frm.DataSources.DataTables.Item("dtPickItms");

                int lineNum = dtItems.GetValue("LineNum", selectedRow);

                // This is a cache keyed by item code, so GenerateBatch runs once per item code and
                // required items sharing a code on this line get the same batch values.
                Dictionary<string, BatchNumberGeneratedResults> batches = new Dictionary<string, BatchNumberGeneratedResults>();
                IPickReceipt pickItemsUDO = CylaLia.Core.UI.Tools.FormDataHolder.GetResource(frm.UniqueID, "pOrderUdo");
                // Revision names are fetched once for all distinct item and revision pairs of the
                // receipt, then looked up per item when a batch is generated.
                var revisionCodes = ItemUtils.GetRevisionNames(pickItemsUDO.RequiredItems.Select(x => Tuple.Create(x.U_ItemCode, x.U_RevisionCode)).Distinct(), "");
                foreach (IPickReceiptRequiredItems item in pickItemsUDO.RequiredItems)
                {
                    if (!string.IsNullOrEmpty(item.U_ItemCode))
                    {
                        // Only required items whose line number matches the selected grid row are
                        // processed.
                        if (item.U_LineNum != lineNum)
                            continue;
                        // Only items whose manage type is "B" get a batch.
                        if (Core.DI.Tools.ItemUtils.GetItemManageType(string.Empty, item.U_ItemCode) != "B")
                            continue;
                        // The open quantity is planned minus picked minus receipted. For example,
                        // 10 − 3 − 2 = 5 becomes the new row's quantity. When it is zero or less,
                        // nothing is added.
                        if (item.U_PlannedQty > item.U_PickedQty + item.U_ReceiptedQty)
                        {
                            BatchNumberGeneratedResults results;
                            if (batches.ContainsKey(item.U_ItemCode))
                                results = batches[item.U_ItemCode];
                            else
                            {
                                // The order number is the DocNum of the @DORBEFEN_OMOR row whose
                                // DocEntry equals the item's base entry.
                                var orderNumber = QueryManager.ExecuteSimpleQuery<int>("", "@DORBEFEN_OMOR", "DocNum", "DocEntry", item.U_BaseEntry).ToString();
                                // The pick number is the DocNum of the receipt that owns this
                                // required item.
                                var pickNumber = ((item as PickReceiptRequiredItems).BaseUdo as PickReceipt).DocNum.ToString();
                                results = BatchNumberGenerator.GenerateBatch(string.Empty, item.U_ItemCode, item.U_Classification, item.U_RevisionCode, ItemUtils.GetRevisionName(revisionCodes, item.U_ItemCode, item.U_RevisionCode), false, orderNumber, pickNumber);
                                batches[item.U_ItemCode] = results;
                            }

                            // The cursor moves to the last picked row. If that row already holds
                            // data, a new row is appended so existing entries are not overwritten;
                            // otherwise the empty trailing row is reused.
                            pickItemsUDO.PickedItems.SetCurrentLine(pickItemsUDO.PickedItems.Count - 1);
                            if ((pickItemsUDO.PickedItems as PickReceiptPickedItems).IsRowFilled())
                                pickItemsUDO.PickedItems.Add();

                            pickItemsUDO.PickedItems.U_BnDistNumber = results.DistNumber;
                            pickItemsUDO.PickedItems.U_BnConsDate = results.ConsumeDate;
                            pickItemsUDO.PickedItems.U_SupNumber = results.SuppNumber;
                            pickItemsUDO.PickedItems.U_BnExpDate = results.ExpiryDate;
                            pickItemsUDO.PickedItems.U_BnMnfDate = results.ManufacturingDate;
                            pickItemsUDO.PickedItems.U_BnInDate = results.AdmissionDate;
                            pickItemsUDO.PickedItems.U_BnExpTime = results.ExpiryTime;
                            pickItemsUDO.PickedItems.U_BnInspDate = results.InspectionDate;
                            pickItemsUDO.PickedItems.U_BnLInspDate = results.LastInspectionDate;
                            pickItemsUDO.PickedItems.U_BnNInspDate = results.NextInspectionDate;
                            pickItemsUDO.PickedItems.U_BnQCStatus = results.QCStatus;
                            pickItemsUDO.PickedItems.U_BnStatus = results.Status;
                            pickItemsUDO.PickedItems.U_BnWConsDate = results.WarningConsumeDate;
                            pickItemsUDO.PickedItems.U_BnWExpDate = results.WarningExpiryDate;
                            pickItemsUDO.PickedItems.U_ItemCode = item.U_ItemCode;
                            pickItemsUDO.PickedItems.U_Revision = item.U_RevisionCode;
                            // This uses the same open quantity that was checked above, so it is
                            // always positive here.
                            pickItemsUDO.PickedItems.U_Quantity = item.U_PlannedQty - item.U_PickedQty - item.U_ReceiptedQty;
                            pickItemsUDO.PickedItems.U_Receipted = "N";
                            pickItemsUDO.PickedItems.U_Origin = results.Origin;
                            pickItemsUDO.PickedItems.U_BestBefDate = results.BestBeforeDate;
                            pickItemsUDO.PickedItems.U_ReqItmLn = item.U_LineNum;
                            pickItemsUDO.PickedItems.Add();
                            item.CreateDefaultBinAllocation();
                            CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Pick_BatchGenerated"), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Success);
                            // Update mode is set only when at least one row was added.
                            frm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                }
                // This runs even when no row was generated, and it passes the same selected row
                // on.
                CopyPickItemsToBatchCreatorForm(frm, pickItemsUDO, selectedRow);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        /// <summary>
        /// Returns only the LineNum column of the given row in "dtPickItms", the same value
        /// GenerateBatches uses to match required items.
        /// </summary>
        [PostSharp.Patterns.Diagnostics.Log(AttributeExclude = false)]
        public static int GetLineNumForSelectedPickLine(SAPbouiCOM.Form frm, int selectedRow)
        {
            var dtItems = frm.DataSources.DataTables.Item("dtPickItms");

            int lineNum = dtItems.GetValue("LineNum", selectedRow);

            return lineNum;
        }
    }
}
