/*
 * Handles batch actions for one pick order form: it removes the batches selected in the
 * "grdSelBtn" grid from the order's picked lines, and it opens one of two batch detail screens for
 * a chosen batch. Each method takes the pick order object kept for the form under "pOrderUdo". It
 * then walks RequiredItems until the current line's U_LineNum equals the LineNum read from the
 * given row of "dtPickItms". Later reads of RequiredItems fields depend on that cursor, and if no
 * line matches, the cursor stays on the last line visited.
 */
namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    using System;
    using System.Collections.Generic;
    using CylaLia.Core;
    using CylaLia.Core.Connection;
    using CylaLia.Core.DI;
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.Translations;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API;
    using CylaLia.ProcessForce.Tools.BatchTraceability;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Documents.PickOrder;
    using CylaLia.ProcessForce.API.UI;
    using SAPbobsCOM;
    using SAPbouiCOM;

    internal partial class PickOrderHelper
    {
        /// <summary>
        /// pickItemPos is a row index in "dtPickItms", not a line number. Picked rows are matched
        /// to the selected grid rows by the "LineNum" column of "dtSelBtn".
        /// </summary>
        public static void RemoveSelectedBatchFromPick(Form frm, int pickItemPos)
        {
            var grid = frm.Items.Item("grdSelBtn").Specific as Grid;
            var pickItemLineNums = frm.DataSources.DataTables.Item("dtPickItms");

            // With no row selected, the method only shows an error in the status bar and changes
            // nothing.
            if (grid.Rows.SelectedRows.Count > 0)
            {
                // The matching Freeze(false) is in the finally block, so the form is unfrozen even
                // when a step below throws.
                frm.Freeze(true);
                int pickRequiredItemLineNum = pickItemLineNums.GetValue("LineNum", pickItemPos);

                try
                {
                    var dt = frm.DataSources.DataTables.Item("dtSelBtn");
                    var pOrderUDO = (IPickOrder)FormDataHolder.GetResource(frm.UniqueID, "pOrderUdo");
                    for (int i = 0; i < pOrderUDO.RequiredItems.Count; i++)
                    {
                        pOrderUDO.RequiredItems.SetCurrentLine(i);
                        if (pOrderUDO.RequiredItems.U_LineNum == pickRequiredItemLineNum)
                            break;
                    }

                    int count = grid.Rows.SelectedRows.Count;
                    bool lockedBatchesDeleting = false;
                    bool unlockedBatchesDeleting = false;

                    // The bin check uses the source warehouse of the required line found by the
                    // loop above.
                    bool binEbabled = ItemUtils.CkeckBinEbabledWarehouse(string.Empty, pOrderUDO.RequiredItems.U_SrcWhsCode);

                    var pickLineNums = new List<int>();
                    var pickAbsEntryes = new List<int>();

                    // Selected rows are read from last to first. Their order does not matter,
                    // because the line numbers are sorted afterwards.
                    for (int i = count - 1; i >= 0; i--)
                    {
                        int pos = grid.GetDataTableRowIndex(grid.Rows.SelectedRows.Item(i, BoOrderType.ot_RowOrder));

                        int pickLineNum = dt.GetValue("LineNum", pos);
                        int pickAbsEntry = dt.GetValue("BinAbs", pos);

                        pickLineNums.Add(pickLineNum);
                        pickAbsEntryes.Add(pickAbsEntry);
                    }

                    // Sorting and then reversing gives descending order, so [3, 7, 5] becomes [7,
                    // 5, 3].
                    pickLineNums.Sort();
                    pickLineNums.Reverse();

                    if (binEbabled && ItemUtils.GetIssuePrimaryByForItem(string.Empty, pOrderUDO.RequiredItems.U_ItemCode) == IssuePrimarilyByEnum.ipbBinLocations)
                    {
                        // For each selected line number, PickedItems is scanned from the end and
                        // only the first row with that U_LineNum is handled. If U_Issued is "N",
                        // the row is deleted. Otherwise it is left in place and only marked as
                        // locked. The break ends the inner scan either way.
                        for (int i = 0; i < pickLineNums.Count; i++)
                            for (int j = pOrderUDO.PickedItems.Count - 1; j >= 0; j--)
                            {
                                pOrderUDO.PickedItems.SetCurrentLine(j);
                                if (pOrderUDO.PickedItems.U_LineNum == pickLineNums[i])
                                {
                                    if (pOrderUDO.PickedItems.U_Issued == "N")
                                    {
                                        pOrderUDO.PickedItems.DelRowAtPos(j);
                                        unlockedBatchesDeleting = true;
                                        break;
                                    }
                                    lockedBatchesDeleting = true;
                                    break;
                                }
                            }
                    }
                    else
                    {
                        for (int i = 0; i < pickLineNums.Count; i++)
                            for (int j = pOrderUDO.PickedItems.Count - 1; j >= 0; j--)
                            {
                                pOrderUDO.PickedItems.SetCurrentLine(j);
                                if (pOrderUDO.PickedItems.U_LineNum == pickLineNums[i])
                                {
                                    if (pOrderUDO.PickedItems.U_Issued == "N")
                                    {
                                        pOrderUDO.PickedItems.DelRowAtPos(j);
                                        unlockedBatchesDeleting = true;
                                        break;
                                    }
                                    lockedBatchesDeleting = true;
                                    break;
                                }
                            }
                    }
                    // The form is refreshed and put into update mode only when at least one row
                    // was deleted, so a selection made up only of locked rows leaves the form as
                    // it was.
                    if (unlockedBatchesDeleting)
                    {
                        CopyPickItemsToBatchCreatorForm(frm, pOrderUDO, pickItemPos, false);
                        frm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    // This error can appear even when some rows were deleted, because a mixed
                    // selection sets both flags.
                    if (lockedBatchesDeleting)
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_PickOrder_CannotDeleteLockedBatch"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    frm.Freeze(false);
                }
            }
            else
                ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_PickOrder_BatchNotSelectedtoDelete"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
        }

        public static bool OpenAdditionalBatchForm(Form frm, string batch, int pickItemRowNum)
        {
            var grid = frm.Items.Item("grdBatches").Specific as Grid;
            var pOrderUDO = (IPickOrder)FormDataHolder.GetResource(frm.UniqueID, "pOrderUdo");
            var pickItemLineNums = frm.DataSources.DataTables.Item("dtPickItms");
            int pickRequiredItemLineNum = pickItemLineNums.GetValue("LineNum", pickItemRowNum);
            // The data table object is released as soon as its one value has been read.
            System.Runtime.InteropServices.Marshal.ReleaseComObject(pickItemLineNums);

            for (int i = 0; i < pOrderUDO.RequiredItems.Count; i++)
            {
                pOrderUDO.RequiredItems.SetCurrentLine(i);
                if (pOrderUDO.RequiredItems.U_LineNum == pickRequiredItemLineNum)
                    break;
            }
            // The system number is looked up from the item code of the matched required line
            // together with the batch, and the query then filters on both values.
            var sysNumber = BatchTraceabilityDataRetriever.GetSystemNo(string.Empty, pOrderUDO.RequiredItems.U_ItemCode, batch);
            var code = QueryManager.ExecuteSimpleQuery<string>(
                String.Empty,
                "@DORBEFEN_OABT",
                "Code",
                new string[] { "U_ItemCode", "U_SysNumber" },
                new object[] { pOrderUDO.RequiredItems.U_ItemCode, sysNumber });

            if (!String.IsNullOrEmpty(code))
            {
                FormOpener.OpenMasterDataForm(
                    "DORBEFEN_85",
                    code,
                    ObjectTypes.Batch,
                    false);

                return true;
            }
            return false;
        }

        /// <summary>
        /// Opens a screen through a menu and fills in the item and batch. It returns false when the
        /// form that becomes active is not of the expected type, in which case nothing is filled
        /// in.
        /// </summary>
        public static bool OpenSapBatchDetailForm(Form frm, string batch, int pickItemRowNum)
        {
            var grid = frm.Items.Item("grdBatches").Specific as Grid;
            var pOrderUDO = (IPickOrder)FormDataHolder.GetResource(frm.UniqueID, "pOrderUdo");
            var pickItemLineNums = frm.DataSources.DataTables.Item("dtPickItms");
            int pickRequiredItemLineNum = pickItemLineNums.GetValue("LineNum", pickItemRowNum);
            System.Runtime.InteropServices.Marshal.ReleaseComObject(pickItemLineNums);

            for (int i = 0; i < pOrderUDO.RequiredItems.Count; i++)
            {
                pOrderUDO.RequiredItems.SetCurrentLine(i);
                if (pOrderUDO.RequiredItems.U_LineNum == pickRequiredItemLineNum)
                    break;
            }

            ConnectionHolder.Application.Menus.Item("12290").Activate();
            var frmAdd = ConnectionHolder.Application.Forms.ActiveForm;
            if (frmAdd.Type != 65053)
                return false;

            try
            {
                // The two fields are filled in and then item "37" is clicked, all while the form
                // is frozen. The finally block unfreezes it even if setting a field throws.
                frmAdd.Freeze(true);
                ((EditText)frmAdd.Items.Item("40").Specific).Value = pOrderUDO.RequiredItems.U_ItemCode; //item
                ((EditText)frmAdd.Items.Item("62").Specific).Value = batch; //batch
                frmAdd.Items.Item("37").Click(BoCellClickType.ct_Regular);
            }
            finally
            {
                frmAdd.Freeze(false);
            }
            // True here means only that the form was opened and its fields were filled in. It says
            // nothing about what the click on item "37" produced.
            return true;
        }
    }
}
