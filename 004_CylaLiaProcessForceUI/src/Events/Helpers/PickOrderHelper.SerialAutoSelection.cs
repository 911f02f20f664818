/*
 * Selects serial rows in a pick order form's serials grid to cover one item line's open quantity,
 * then passes the result to SelectSerialForPick. AutoSelectSerialsForPick moves the pick order's
 * RequiredItems to the matching line. It walks the grid's data table in order, skipping rows the
 * configured U_AABPOMth mode marks as occupied. Each chosen row is selected through
 * SelectRowInGrid, which maps data table positions to visible grid rows. A separate helper lowers
 * a row's maximum quantity by OnPor and AllocQty under the same mode.
 */
using System;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using SAPbouiCOM;
using CylaLia.Core.DI.Database;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    partial class PickOrderHelper
    {
        [ExtremeLog]
        public static void AutoSelectSerialsForPick(Form frm, int PickItemRowNum, bool freeze = true)
        {
            try
            {
                if (freeze)
                {
                    frm.Freeze(true);
                }
                // Stays set only while rows are being selected; the finally block clears it and
                // unfreezes the form even after an early return or exception.
                AutoAllocateClicked = true;
                try
                {
                    IPickOrder pOrder = (IPickOrder)FormDataHolder.GetResource(frm.UniqueID, "pOrderUdo");
                    DataTable dtPickItms = frm.DataSources.DataTables.Item("dtPickItms");
                    int itemLineNum = dtPickItms.GetValue("LineNum", PickItemRowNum);
                    // Leaves RequiredItems on the line whose U_LineNum matches the row's LineNum;
                    // if none matches, the last line stays current.
                    for (int i = 0; i < pOrder.RequiredItems.Count; i++)
                    {
                        pOrder.RequiredItems.SetCurrentLine(i);
                        if (pOrder.RequiredItems.U_LineNum == itemLineNum)
                            break;
                    }

                    Grid grdItems = (frm.Items.Item("grdSerials").Specific as Grid);
                    DataTable dtItems = grdItems.DataTable;
                    dynamic totalNeeded = dtPickItms.GetValue("OpenQty", PickItemRowNum);//total quantity needed

                    // A zero or negative open quantity shows a status message and returns without
                    // selecting anything.
                    if (totalNeeded <= 0)
                    {
                        Core.Connection.ConnectionHolder.Application.SetStatusBarMessage(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_TotalNeededisZero"));
                        return;
                    }

                    string inventorySettings = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_CONFIG", "U_AABPOMth");

                    int rowProcessed = 0, totalProcessed = 0;
                    // Example: OpenQty 2, mode "A", AllocQty values 1, 0, 0 gives row 0 skipped
                    // and rows 1 and 2 selected. If the grid runs out of rows first, fewer rows
                    // than needed are selected.
                    while (rowProcessed < totalNeeded && totalProcessed < dtItems.Rows.Count)
                    {
                        string allocStr = dtItems.GetValue("AllocQty", totalProcessed);
                        // Parsed with the invariant culture; an unparsable value stays 0, so the
                        // row counts as free.
                        double allocQty = 0; double.TryParse(allocStr, System.Globalization.NumberStyles.Float,
                            System.Globalization.CultureInfo.InvariantCulture, out allocQty);
                        string onPorStr = dtItems.GetValue("OnPor", totalProcessed);
                        double onPor = 0; double.TryParse(onPorStr, System.Globalization.NumberStyles.Float,
                            System.Globalization.CultureInfo.InvariantCulture, out onPor);
                        //skip lines already occupied
                        if (((inventorySettings == "B" || inventorySettings == "O") && onPor == 1) || ((inventorySettings == "B" || inventorySettings == "A") && allocQty == 1))
                        {
                            // Modes "B" and "O" skip rows whose OnPor is exactly 1, and modes "B"
                            // and "A" skip rows whose AllocQty is exactly 1. Mode "N" skips
                            // nothing.
                            totalProcessed++;
                            continue;
                        }
                        //selecting line
                        SelectRowInGrid(totalProcessed, grdItems);
                        totalProcessed++;
                        rowProcessed++;
                    }
                    // Runs only after every selection is made.
                    SelectSerialForPick(frm, PickItemRowNum, false);
                }
                finally
                {
                    AutoAllocateClicked = false;
                    if (freeze)
                    {
                        frm.Freeze(false);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// With a null option the mode is read from configuration. With bins, only OnPor is
        /// subtracted, in modes "O" and "B". An unknown mode subtracts nothing. Example: rowmaxQty
        /// 5, mode "B", no bins, OnPor 2, AllocQty 4 gives 5 - 2 - 4 = -1, which is clamped to 0.
        /// </summary>
        private static void AutoAllocationBatchPickOrderMethodCalculation(bool bins, double onPor, double allocQty, ref double rowmaxQty, string option = null)
        {
            if (option == null)
            {
                option = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_CONFIG", "U_AABPOMth");
            }
            if (bins)
            {
                if (option == "O" || option == "B")
                    rowmaxQty -= onPor;
            }
            else
            {
                switch (option)
                {
                    case "N": break;
                    case "O": rowmaxQty -= onPor; break;
                    case "A": rowmaxQty -= allocQty; break;
                    case "B": rowmaxQty -= onPor; rowmaxQty -= allocQty; break;
                }
            }

            if (rowmaxQty < 0) { rowmaxQty = 0; }
        }
        /// <summary>
        /// Sorting or filtering can make the visible index differ from the data table position. The
        /// direct check avoids a scan, and a row that is not found stays unselected.
        /// </summary>
        private static void SelectRowInGrid(int datatablePosition, Grid grd)
        {
            // checking if visible and actual index are the same
            if (grd.GetDataTableRowIndex(datatablePosition) == datatablePosition)
            {
                grd.Rows.SelectedRows.Add(datatablePosition);
            }
            // else search for visible index where matches
            else
            {
                for (int i = 0; i < grd.Rows.Count; i++)
                {
                    if (grd.GetDataTableRowIndex(i) == datatablePosition)
                    {
                        grd.Rows.SelectedRows.Add(i);
                        break;
                    }
                }
            }
        }

    }
}
