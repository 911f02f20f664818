/*
 * Opens a batch or serial selector form for a pick order line, chosen by the management type of
 * that line's item, and links it to the calling form; it also computes bin allocations line by
 * line. ShowSelector works out the line and the type, then stores the pick order under the new
 * form's unique ID and records each form's ID in the other's user data source. It then hands the
 * form to a copy routine that fills its item grid. The batch copy routine rebuilds the grid table
 * from batch-managed lines only and clicks the grid row that matches the selected pick line.
 */
using CylaLia.Core;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Helpers.Source;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.Extensions;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.API.Exceptions.Base;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.UI.Configuration;
using CylaLia.ProcessForce.UI.Events.Base;
using CylaLia.ProcessForce.UI.Events.BatchCreator.BatchCreatorForm;
using CylaLia.ProcessForce.UI.Events.BatchCreator.SerialCreatorForm;
using CylaLia.ProcessForce.UI.Events.BatchCreator.SerialVersionCreatorForm;
using CylaLia.ProcessForce.UI.Events.BinAllocations.BinAllocationsForm;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.QualityControl;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector.Batches;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector.Serials;
using PostSharp.Patterns.Diagnostics;
using SAPbobsCOM;
using SAPbouiCOM;
using SAPbouiCOM.Extensions;
using System;
using System.Linq;
using static CylaLia.Core.UI.Tools.ExceptionHandling;
using BaseForm = CylaLia.Core.UI.Tools.BaseForm;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    internal partial class PickOrderHelper
    {
        public static void ShowSelector(SAPbouiCOM.Form parentForm, IPickOrder pick, int lineNum)
        {
            try
            {
                string manage = "";
                // A lineNum below zero or past the last line means no line was chosen, so the
                // first line whose item is batch-managed (B) or serial-managed (S) is used
                // instead. If no such line exists, manage keeps the type of the last line checked
                // (or stays empty), which is neither B nor S, so no form opens.
                if (lineNum < 0 || lineNum > pick.RequiredItems.Count - 1)
                {
                    for (int i = 0; i < pick.RequiredItems.Count; i++)
                    {
                        pick.RequiredItems.SetCurrentLine(i);
                        // Lines without an item code are skipped, so their type is never looked
                        // up.
                        if (string.IsNullOrEmpty(pick.RequiredItems.U_ItemCode))
                            continue;

                        manage = ItemUtils.GetItemManageType("", pick.RequiredItems.U_ItemCode);
                        if (manage == "B" || manage == "S")
                        {
                            lineNum = i;
                            break;
                        }
                    }
                }
                else
                {
                    // The line is made current first because U_ItemCode is read from the current
                    // line.
                    pick.RequiredItems.SetCurrentLine(lineNum);
                    manage = ItemUtils.GetItemManageType("", pick.RequiredItems.U_ItemCode); 
                }

                if(manage == "B")
                {
                    var frm = new PickOrderBatchSelectorForm(CylaLia.Core.Connection.ConnectionHolder.Application);
                    
                    frm.SetPathToFormXML("UI/Forms/Custom/PickOrderSelector/Batches/DORBEFEN_PickOrderBatchSelectorForm.xml");
                    var fb = frm.LoadForm();
                    try
                    {
                        // The pick order is stored in FormDataHolder under the selector's unique
                        // ID and the key pOrderUdo.
                        FormDataHolder.SetResource(fb.UniqueID, "pOrderUdo", pick); 
                        // The forms are linked both ways: the parent keeps the selector's ID in
                        // AssgForm, and the selector keeps the parent's ID in udsFather.
                        parentForm.DataSources.UserDataSources.Item("AssgForm").Value = fb.UniqueID;
                        fb.DataSources.UserDataSources.Item("udsFather").Value = parentForm.UniqueID;                        
                        CopyPickItemsToBatchCreatorForm(fb, pick, lineNum);
                    }
                    finally {fb.Freeze(false); fb.Visible = true;}
                }
                else if (manage == "S")
                {
                    var frm = new PickOrderSerialSelectorForm(CylaLia.Core.Connection.ConnectionHolder.Application);
                    frm.SetPathToFormXML("UI/Forms/Custom/PickOrderSelector/Serials/DORBEFEN_PickOrderSerialSelector.xml");
                    var fb = frm.LoadForm();
                    FormDataHolder.SetResource(fb.UniqueID, "pOrderUdo", pick);
                    parentForm.DataSources.UserDataSources.Item("AssgForm").Value = fb.UniqueID;
                    fb.DataSources.UserDataSources.Item("udsFather").Value = parentForm.UniqueID;
                    CopyPickItemsToSerialsSelectorForm(fb, pick, lineNum);
                }
            }
            catch (Exception) { throw; }

        }

        internal static void FillBinLocationAllocations(IPickOrder udo)
        {
            try
            {
                for (int i = 0; i < udo.RequiredItems.Count; i++)
                {
                    // SetBinAllocations acts on the line made current just before it, so the
                    // cursor must move to each line first.
                    udo.RequiredItems.SetCurrentLine(i);
                    (udo.RequiredItems as PickOrderRequiredItems).SetBinAllocations();                     
                }
                
            }
            catch (Exception) { throw; }

        }

        /// <summary>
        /// Builds one row per batch-managed required line. When fromPickOrderForm is false,
        /// selectedLine is clicked directly as a grid row index.
        /// </summary>
        static void CopyPickItemsToBatchCreatorForm(SAPbouiCOM.Form frm, IPickOrder udo, int selectedLine, bool fromPickOrderForm = true)
        {
            // c counts every line, batch or not, and is compared with
            // selectedLine. r counts batch rows added before the match. For example, if line 0 is
            // serial, line 1 is batch, line 2 is batch and selectedLine is 2, then r is 1 and grid
            // row 1 is clicked.
            var c = 0;
            var r = 0;
            // def turns true once the selected line is reached, which stops r from growing. If
            // selectedLine is never matched because it is not batch-managed or is out of range, r
            // ends equal to the row count and the fallback click is used.
            var def = false;
            // Freezing holds redraws while rows are added, and the finally block always unfreezes
            // the form.
            frm.Freeze(true);
            try
            {
                SAPbouiCOM.DataTable tbl = frm.DataSources.DataTables.Item("dtPickItms");
                var grd = frm.Items.Item("grdItms").Specific as SAPbouiCOM.Grid;
                // The table is cleared first so that a repeated call does not append duplicate
                // rows.
                tbl.Rows.Clear();
                foreach (var itm in udo.RequiredItems)
                {
                    if (string.IsNullOrEmpty(itm.U_ItemCode))
                    {
                        c++;
                        continue;
                    }
                    if (ItemUtils.GetItemManageType("", itm.U_ItemCode) != "B")
                    {
                        c++;
                        continue;
                    }
                    tbl.Rows.Add(1);
                    var rIdx = tbl.Rows.Count - 1;
                    // Only unissued picked entries for this required line count. For example, a
                    // picked quantity of 10 with unissued entries of 4 and 3 gives TotCreated 7,
                    // TotBatches 2 and OpenQty 3. If the entries summed to 12, OpenQty would be
                    // clamped to 0.
                    var pickedItems = udo.PickedItems.Where(pi => pi.U_ReqItmLn == itm.U_LineNum && pi.U_Issued != "Y");
                    var count = pickedItems.Sum(pi => pi.U_Quantity);
                    var openQty = itm.U_PickedQty - count;

                    tbl.SetValue("ItemCode", rIdx, itm.U_ItemCode);
                    tbl.SetValue("ItemName", rIdx, itm.DS_ItemName);
                    tbl.SetValue("WhsCode", rIdx, itm.U_SrcWhsCode);
                    tbl.SetValue("DocQty", rIdx, itm.U_PickedQty);
                    tbl.SetValue("OpenQty", rIdx, openQty < 0 ? 0 : openQty);
                    tbl.SetValue("IssuedQty", rIdx, itm.U_IssuedQty);
                    tbl.SetValue("TotCreated", rIdx, count);
                    tbl.SetValue("TotBatches", rIdx, pickedItems.Count()); 
                    tbl.SetValue("LineNum", rIdx, itm.U_LineNum);
                    tbl.SetValue("Direction", rIdx, "in");
                    if (fromPickOrderForm && def == false)
                    {
                        if (c != selectedLine)
                            r++;
                        else
                            def = true;
                    }
                    c++;
                }
                // r is clicked only when it indexes an existing row; the return prevents a second
                // click on selectedLine.
                if(fromPickOrderForm && r > -1 && r < tbl.Rows.Count)
                {
                    grd.Columns.Item(0).Click(r);
                    return;
                }

                grd.Columns.Item(0).Click(selectedLine);
            }
            finally { frm.Freeze(false); }
        }
    }
}
