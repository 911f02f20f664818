/*
 * Opens a batch or serial selector form for a pick receipt line, chosen by how that line's item is
 * managed. ShowSelector first regenerates pick items for all lines and reloads the pick into the
 * parent form, and it stops if that step fails. It then picks a line and opens the matching
 * selector form. The pick is stored as a resource under the selector's unique ID, and the parent
 * and selector forms record each other's IDs in user data sources. For batches,
 * CopyPickItemsToBatchCreatorForm fills the selector's item grid with the batch-managed lines and
 * clicks the row of the chosen line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.Batches;
using DataTable= SAPbouiCOM.DataTable;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    internal partial class PickReceiptHelper
    {
        public static void ShowSelector(SAPbouiCOM.Form parentForm, IPickReceipt pick, int lineNum)
        {
            if(GeneratePickItemsForAllLines(parentForm, pick, false))
                pick.LoadToForm(parentForm);
            else
                return;

            var itemType = "";
            // An out-of-range lineNum, such as -1, means no line was chosen, so the first line
            // with an item code managed by batch ("B") or serial ("S") is used. If no such line
            // exists, itemType is empty or holds a type that matches neither branch below, so no
            // selector opens.
            if (lineNum < 0 || lineNum > pick.RequiredItems.Count - 1)
            {
                for (var i = 0; i < pick.RequiredItems.Count; i++)
                {
                    pick.RequiredItems.SetCurrentLine(i);
                    if (string.IsNullOrEmpty(pick.RequiredItems.U_ItemCode))
                        continue;

                    itemType = Core.DI.Tools.ItemUtils.GetItemManageType(string.Empty, pick.RequiredItems.U_ItemCode);
                    if (itemType != "B" && itemType != "S")
                        continue;

                    lineNum = i;
                    break;
                }
            }
            else
            {
                // An in-range line is used as given, whatever its item's management type; only B
                // and S open a selector.
                pick.RequiredItems.SetCurrentLine(lineNum);
                itemType = Core.DI.Tools.ItemUtils.GetItemManageType(string.Empty, pick.RequiredItems.U_ItemCode);
            }

            if (itemType == "B")
            {
                var batchForm = new PickReceiptBatchSelectorForm(ConnectionHolder.Application);
                batchForm.SetPathToFormXML(
                    "UI/Forms/Custom/PickReceiptSelectors/Batches/DORBEFEN_PickReceiptBatchSelector.xml");
                var selector = batchForm.LoadForm();
                selector.Freeze(true);
                // Keeps the pick reachable from the new selector form by the selector's unique ID,
                // under the key pOrderUdo.
                CylaLia.Core.UI.Tools.FormDataHolder.SetResource(selector.UniqueID, "pOrderUdo", pick);

                // Links the two forms both ways: the parent holds the selector's ID in AssgForm,
                // and the selector holds the parent's ID in udsFather.
                parentForm.DataSources.UserDataSources.Item("AssgForm").Value = selector.UniqueID;
                selector.DataSources.UserDataSources.Item("udsFather").Value = parentForm.UniqueID;

                AddPickedItemsUDFToGrid(selector, pick, "grdBatches");
                CopyPickItemsToBatchCreatorForm(selector, pick, lineNum);

                selector.Freeze(false);
            }
            else if (itemType == "S")
            {
                var serialForm = new Forms.Custom.PickReceiptSelectors.Serials.PickReceiptSerialSelectorForm(ConnectionHolder.Application);
                serialForm.SetPathToFormXML(
                    "UI/Forms/Custom/PickReceiptSelectors/Serials/DORBEFEN_PickReceiptSerialSelectorForm.xml");
                var selector = serialForm.LoadForm();
                selector.Freeze(true);
                Core.UI.Tools.FormDataHolder.SetResource(selector.UniqueID, "pOrderUdo", pick);

                parentForm.DataSources.UserDataSources.Item("AssgForm").Value = selector.UniqueID;
                selector.DataSources.UserDataSources.Item("udsFather").Value = parentForm.UniqueID;

                AddPickedItemsUDFToGrid(selector, pick, "grdSerials");
                CopyPickItemsToSerialCreatorForm(selector, pick, lineNum);
                AddNewRowToPickReceiptSerialSelector(selector);

                selector.Freeze(false);
            }
        }

        /// <summary>
        /// Maps the given grid to the table name DORBEFEN_PRE2, then has UDFInitializator set up
        /// that grid's user fields from the pick. The form is passed by ref, as that method's
        /// signature requires.
        /// </summary>
        private static void AddPickedItemsUDFToGrid(SAPbouiCOM.Form frm, IPickReceipt udo, string gridID)
        {
            var gridIDs = new Dictionary<string, string>
            {
                {gridID, "DORBEFEN_PRE2"}
            };

            UDFInitializator.InitializeDataTableUserFields(udo, ref frm, gridIDs);
        }

        private static void CopyPickItemsToBatchCreatorForm(SAPbouiCOM.Form frm, IPickReceipt udo, int selectedLine)
        {
            frm.Freeze(true);
            try
            {
                var dt = frm.DataSources.DataTables.Item("dtPickItms");
                var mtx = (SAPbouiCOM.Grid) frm.Items.Item("grdItms").Specific;

                // Clears earlier rows so that a repeated call does not add the same lines twice.
                dt.Rows.Clear();

                // Here line counts every required line, empty ones included, as selectedLine does.
                var line = 0;
                var realSelectedLine = 0;
                var lineFound = false;
                // Revision names are fetched once for the distinct item/revision pairs, then
                // looked up per row rather than per line.
                var revNames = ItemUtils.GetRevisionNames(udo.RequiredItems.Select(x =>
                        Tuple.Create(x.U_ItemCode, x.U_RevisionCode)).Distinct()
                    ,"");
                foreach (var udoReqItm in udo.RequiredItems)
                {
                    if (string.IsNullOrEmpty(udoReqItm.U_ItemCode))
                    {
                        line++;
                        continue;
                    }
                    var itemType = Core.DI.Tools.ItemUtils.GetItemManageType(string.Empty, udoReqItm.U_ItemCode);

                    mtx.RowHeaders.TitleObject.Caption = "#";

                    // Only batch-managed lines become grid rows. Skipped lines still advance line,
                    // so it stays aligned with selectedLine.
                    if (itemType != "B")
                    {
                        line++;
                        continue;
                    }
                    
                    dt.Rows.Add(1);
                    var row = dt.Rows.Count - 1;
                    dt.SetValue("DocNum", row, udo.DocNum);
                    dt.SetValue("ItemCode", row, udoReqItm.U_ItemCode);
                    dt.SetValue("ItemName", row, Core.DI.Tools.ItemUtils.GetItemName(string.Empty, udoReqItm.U_ItemCode));
                    dt.SetValue("ItemRev", row, ItemUtils.GetRevisionName(revNames, udoReqItm.U_ItemCode, udoReqItm.U_RevisionCode));
                    dt.SetValue("WhsCode", row, udoReqItm.U_DstWhsCode);
                    dt.SetValue("AvailableQty", row, udoReqItm.U_PlannedQty);
                    dt.SetValue("ReciptedQty", row, udoReqItm.U_ReceiptedQty);
                    dt.SetValue("CreatedQty", row, udoReqItm.U_PickedQty);
                    dt.SetValue("LineNum", row, udoReqItm.U_LineNum);

                    // Each user-defined field is copied by name; a failure on one name is ignored
                    // so the remaining fields still copy.
                    foreach (var name in udoReqItm.UDFItems.getUDFNames())
                    {
                        try
                        {
                            dt.SetValue(name, row, udoReqItm.UDFItems.Item(name).Value);
                        }
                        catch
                        {
                        }
                    }

                    if (!lineFound && line != selectedLine)
                    {
                        realSelectedLine++;
                    }
                    else lineFound = true;

                    line++;
                }
                // If the selected line is not a batch line, lineFound never becomes true and
                // realSelectedLine ends equal to the row count, so no row is clicked.
                if (realSelectedLine > -1 && realSelectedLine < dt.Rows.Count)
                    mtx.Columns.Item(0).Click(realSelectedLine);
            }
            finally 
            {
                // Unfreezes even when filling the grid throws, so the form is not left frozen.
                frm.Freeze(false);
            }
        }
    }
}
