/*
 * Narrows or replaces choose-from-list lists on the bill-of-materials form before they open,
 * according to which list fires. Revision lists read the item code of the clicked matrix row from
 * a matching DB data source and hand it to ItemRevisionsHelper to set conditions.
 * Distribution-rule lists are swapped for a separate selection form when UseMultiDimensions
 * returns 0. The bin list is filtered by a value from the focused row of the Items matrix.
 * Key-down events go to OnKeyDownLogic, and small helpers find items by unique ID and read
 * combo-box cells in a matrix.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Exceptions;
using CylaLia.ProcessForce.UI.Helpers;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events;
using CylaLia.ProcessForce.UI.Helpers.Fms;
using CylaLia.Core.UI.ActionManager;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Interfaces;
using CylaLia.Core.UI;
using CylaLia.Core.References;
using CylaLia.ProcessForce.API.Documents.DistributionRules;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.FmsServices;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Services;
using CylaLia.ProcessForce.UI.Exceptions.Base;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterials
{
    [EnableEvent("DORBEFEN_OBOMCode")]
    internal partial class BillOfMaterialsEventHandler : ApplicationItemEvent
    {
        
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Stored in the shared form field, which every branch below reads.
            form = itemEvent.CurrentForm;
            ChooseFromListEvent cndcfl = itemEvent.CFL_Event;

            switch (cndcfl.ChooseFromListUID)
            {
                case "CFL_ItmRev":
                case "CFL_ScrRev":
                case "CFL_CopRev":
                case "CFL_PhaRev":
                   
                    #region RevCFL Conditions

                    //Save data before CFL opens for row item
                    ((SAPbouiCOM.Matrix)form.Items.Item(itemEvent.ItemUID).Specific).FlushToDataSource();

                    // itemEvent.Row is the 1-based matrix row, while GetValue takes a 0-based
                    // offset, so clicking row 3 reads offset 2. Each revision list reads
                    // U_ItemCode from its own data source; the flush above makes sure that offset
                    // holds the user's current edits.
                    string itemChoosed = string.Empty;
                    switch (cndcfl.ChooseFromListUID)
                    {
                        case "CFL_ItmRev":
                            itemChoosed = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM1").GetValue("U_ItemCode", itemEvent.Row - 1).Trim();
                            break;
                        case "CFL_ScrRev":
                            itemChoosed = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM4").GetValue("U_ItemCode", itemEvent.Row - 1).Trim();
                            break;
                        case "CFL_CopRev":
                            itemChoosed = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM3").GetValue("U_ItemCode", itemEvent.Row - 1).Trim();
                            break;
                        case "CFL_PhaRev":
                            itemChoosed = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM5").GetValue("U_ItemCode", itemEvent.Row - 1).Trim();
                            break;
                    }
                    // The trimmed item code becomes the filter for the revision list, so only that
                    // item's revisions can be chosen.
                    ItemRevisionsHelper.SetRevisionChooseFromListConditions(form, cndcfl.ChooseFromListUID, itemChoosed);
                    #endregion RevCFL Conditions

                    break;
                case "CFLOcrCodeH":
                case "CFLOcrCodeI":
                case "CFLOcrCodeC":
                case "CFLOcrCodeS":

                    // With 0 the custom selection form opens and SetBubbleEvent(false) stops the
                    // standard list from also showing; any other value lets the standard list open
                    // unchanged.
                    if (DistributionRules.UseMultiDimensions() == 0)
                    {
                        OpenSelectDistributionRuleForm(cndcfl.ChooseFromListUID, itemEvent.Row, itemEvent.FormUID, ref itemEvent);
                        SetBubbleEvent(false);
                    }
                    else
                    {
                        DistributionRules.UseMultiDimensions();// multi-dimension, use ocr cfl
                    }
                    break;

                case "CFL_Bin":
                    var oitms = form.Items;
                    var oitm = oitms.Item("Items");
                    var omtx = oitm.Specific as Matrix;
                    var ocols = omtx.Columns;
                    // The row comes from the cell that has focus, not from itemEvent.Row, and the
                    // value of column col_122 in that row drives the bin conditions.
                    var currCell = omtx.GetCellFocus();
                    int rwNo = currCell.rowIndex;
                    var ostvcol = ocols.Item("col_122").Cells.Item(rwNo);
                    var evttxt = (EditText)ostvcol.Specific;
                    var cflcs = form.ChooseFromLists;
                    var cfls = cflcs.Item(cndcfl.ChooseFromListUID);
                    try
                    {
                        cfls.SetConditions(GetBinLocationChooseFromListConditions(evttxt.Value));
                    }
                    finally
                    {
                        // Runs even if SetConditions throws, so every COM object fetched in this
                        // branch is released.
                        Tools.Memory.ReleaseComObject(cfls, cflcs, evttxt, ostvcol, currCell, ocols, omtx, oitm, oitms);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Forwards the key-down event to OnKeyDownLogic without the ref, so that logic cannot
        /// replace the caller's event object.
        /// </summary>
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            OnKeyDownLogic(FormUID, itemEvent);
        }

        /// <summary>
        /// Scans the items in order and returns the first whose UniqueID matches by exact,
        /// case-sensitive comparison, or null when none does.
        /// </summary>
        public Item GetItem(Form form, string itemName)
        {
            foreach (Item oItem in form.Items)
            {
                if (oItem.UniqueID.Equals(itemName))
                    return oItem;
            }
            return null;
        }

        /// <summary>
        /// Same search, but resolves the form from its UID through the application first.
        /// </summary>
        public Item GetItem(string formUID, string itemName)
        {
            foreach (Item oItem in GetApplication().Forms.Item(formUID).Items)
            {
                if (oItem.UniqueID.Equals(itemName))
                    return oItem;
            }
            return null;
        }

        private object GetMatrixCell(Matrix matrix, string colUID, int rowNum)
        {
            return matrix.GetCellSpecific(colUID, rowNum);
        }

        /// <summary>
        /// Expects the event's item to be a matrix and the cell at the event's column and row to be
        /// a combo box; returns the value of its selected entry.
        /// </summary>
        private string GetComboBoxValue(PItemEvent itemEvent)
        {
            Matrix matrix = GetItem(itemEvent.FormUID, itemEvent.ItemUID).Specific as Matrix;
            ComboBox comboBoxValue = (ComboBox)GetMatrixCell(matrix, itemEvent.ColUID, itemEvent.Row);
            return comboBoxValue.Selected.Value;
        }
    }
}
