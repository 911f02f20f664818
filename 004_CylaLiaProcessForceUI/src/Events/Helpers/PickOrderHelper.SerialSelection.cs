/*
 * Adds and removes serial or batch lines on one pick order item line, working on the pick order
 * object that FormDataHolder keeps for the form under "pOrderUdo". Both methods first position
 * RequiredItems on the line whose U_LineNum matches the LineNum of the chosen dtPickItms row, so
 * the SerialNumbers collection they touch belongs to that item. After changing the object, they
 * call LoadSerialsForSelectedLine. They then shift TotCreated and OpenQty in dtPickItms by the
 * number of lines actually added or removed, moving the two counters in opposite directions.
 */
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Tools;
using System;
using System.Globalization;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    partial class PickOrderHelper
    {
        /// <summary>
        /// Copies the rows selected in grdSerials into the current item's SerialNumbers. Depending
        /// on two configuration codes, rows flagged by the OnPor or AllocQty columns are either
        /// skipped or only warned about; manualSelection only decides whether the skip path shows a
        /// message.
        /// </summary>
        public static void SelectSerialForPick(SAPbouiCOM.Form frm, int pickItemRowNum, bool manualSelection = false)
        {
            SAPbouiCOM.Grid serialGrid = (SAPbouiCOM.Grid)frm.Items.Item("grdSerials").Specific;

            // With no selection nothing is changed, and an error is shown in the status bar
            // instead.
            if (serialGrid.Rows.SelectedRows.Count > 0)
            {
                var pOrderUdo = (IPickOrder)FormDataHolder.GetResource(frm.UniqueID, "pOrderUdo");

                SAPbouiCOM.DataTable dtHvPickItems = frm.DataSources.DataTables.Item("dtPickItms");

                int itemLineNum = dtHvPickItems.GetValue("LineNum", pickItemRowNum);

                // The break leaves RequiredItems on the matching line; later SerialNumbers reads
                // and writes act on whichever line is current when this loop ends.
                for (int line = 0; line < pOrderUdo.RequiredItems.Count; line++)
                {
                    pOrderUdo.RequiredItems.SetCurrentLine(line);
                    if (pOrderUdo.RequiredItems.U_LineNum == itemLineNum)
                    {
                        break;
                    }
                }

                SAPbouiCOM.DataTable dataSerial = frm.DataSources.DataTables.Item("dtSerials");
                // Row order makes the selected rows come back in grid row order rather than in the
                // order they were clicked.
                SAPbouiCOM.BoOrderType ot = SAPbouiCOM.BoOrderType.ot_RowOrder;
                var serialToSearchCount = serialGrid.Rows.SelectedRows.Count;

                try
                {
                    frm.Freeze(true);

                    // Both codes are read once per call from the config table, not once per
                    // selected row.
                    var _AABMethodAsString = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_CONFIG", "U_AABPOMth");
                    var _AllocationMethodAsString = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_CONFIG", "U_OMSOAMth");

                    var selectedRowsCount = 0;

                    for (int selectionNumber = 0; selectionNumber < serialToSearchCount; selectionNumber++)
                    {
                        // GetDataTableRowIndex maps the grid row to its dtSerials row, which can
                        // differ from the grid position when the grid is sorted.
                        int serialPos = serialGrid.GetDataTableRowIndex(serialGrid.Rows.SelectedRows.Item(selectionNumber, ot));
                        string batchId = dataSerial.GetValue("BatchId", serialPos);
                        string intSerial = dataSerial.GetValue("IntSerial", serialPos);
                        string manSerial = dataSerial.GetValue("ManSerial", serialPos);
                        int sysNum = dataSerial.GetValue("SysNum", serialPos);
                        int binAbsEntry = dataSerial.GetValue("BinAbs", serialPos);
                        string revision = dataSerial.GetValue("Revision", serialPos);
                        // Rows with no batch, internal or manufacturer serial are ignored and are
                        // not counted.
                        if (!string.IsNullOrEmpty(batchId) || !string.IsNullOrEmpty(intSerial) || !string.IsNullOrEmpty(manSerial))
                        {
                            string sOnPor = dataSerial.GetValue("OnPor", serialPos);
                            double OnPor = 0;
                            // A value that does not parse leaves the flag at 0, so only a value
                            // that parses to exactly 1 counts as flagged.
                            double.TryParse(sOnPor, NumberStyles.Float, CultureInfo.InvariantCulture, out OnPor);
                            string sAllocQty = dataSerial.GetValue("AllocQty", serialPos);
                            double AllocQty = 0;
                            double.TryParse(sAllocQty, NumberStyles.Float, CultureInfo.InvariantCulture, out AllocQty);

                            // With allocation code "B", a flagged row is skipped and not counted.
                            // For example, AAB code "O" with OnPor 1 skips the row, while AAB code
                            // "O" with only AllocQty 1 does not; AAB code "B" checks both flags.
                            if (_AllocationMethodAsString == "B")
                            {
                                if (((_AABMethodAsString == "O" || _AABMethodAsString == "B") && OnPor == 1) || ((_AABMethodAsString == "A" || _AABMethodAsString == "B") && AllocQty == 1))
                                {
                                    if (manualSelection)
                                    {
                                        ConnectionHolder.Application.SetStatusBarMessage(Translation.GetTranslatedMessage("DORBEFEN_SerialOvertakenWarning"));
                                    }
                                    continue;
                                }
                            }
                            else if (_AllocationMethodAsString == "W" && ((_AABMethodAsString == "O" || _AABMethodAsString == "B") && OnPor == 1 || (_AABMethodAsString == "A" || _AABMethodAsString == "B") && AllocQty == 1))
                            {
                                ConnectionHolder.Application.SetStatusBarMessage(Translation.GetTranslatedMessage("DORBEFEN_SerialOvertakenWarning"));
                            }

                            SAPbouiCOM.DataTable selTable = frm.DataSources.DataTables.Item("dtSelSer");

                            // The last SerialNumbers line is reused only when its BatchID,
                            // internal serial and manufacturer serial are all empty; otherwise Add
                            // is called before the fields are set.
                            pOrderUdo.RequiredItems.SerialNumbers.SetCurrentLine(pOrderUdo.RequiredItems.SerialNumbers.Count - 1);

                            if (!string.IsNullOrEmpty(pOrderUdo.RequiredItems.SerialNumbers.BatchID) || !string.IsNullOrEmpty(pOrderUdo.RequiredItems.SerialNumbers.InterialSerialNumber) || !string.IsNullOrEmpty(pOrderUdo.RequiredItems.SerialNumbers.manufacturerSerialNumber))
                            {
                                pOrderUdo.RequiredItems.SerialNumbers.Add();
                            }
                            pOrderUdo.RequiredItems.SerialNumbers.InterialSerialNumber = intSerial;
                            pOrderUdo.RequiredItems.SerialNumbers.manufacturerSerialNumber = manSerial;
                            pOrderUdo.RequiredItems.SerialNumbers.BatchID = batchId;
                            pOrderUdo.RequiredItems.SerialNumbers.SystemSerialNumber = sysNum;
                            pOrderUdo.RequiredItems.SerialNumbers.BinAbsEntry = binAbsEntry;
                            pOrderUdo.RequiredItems.SerialNumbers.Revision = revision;
                            pOrderUdo.RequiredItems.SerialNumbers.Add();
                            // Only rows that reach this point are counted, so skipped and empty
                            // rows leave the totals untouched.
                            selectedRowsCount++;
                        }
                    }

                    // The reload happens once, after every selected row has been written, and the
                    // counters are adjusted once as well: for example, TotCreated 2 and OpenQty 5
                    // with three rows added become 5 and 2.
                    LoadSerialsForSelectedLine(frm, pickItemRowNum, false);
                    double totalCreated = dtHvPickItems.GetValue("TotCreated", pickItemRowNum);
                    totalCreated += selectedRowsCount;
                    dtHvPickItems.SetValue("TotCreated", pickItemRowNum, totalCreated);
                    double openQty = dtHvPickItems.GetValue("OpenQty", pickItemRowNum);
                    openQty -= selectedRowsCount;
                    dtHvPickItems.SetValue("OpenQty", pickItemRowNum, openQty);
                }
                catch (Exception)
                {
                    // The exception is rethrown unchanged; the finally block still unfreezes the
                    // form as it propagates.
                    throw;
                }
                finally
                {
                    frm.Freeze(false);
                }
                // Update mode is set even when every selected row was skipped.
                frm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
            }
            else
            {

                ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_PickOrder_SerialNotSelected"), SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            }
        }
        /// <summary>
        /// Removes the lines selected in grdSelSer from the current item's SerialNumbers, matching
        /// them by SysNum, and leaves locked lines in place.
        /// </summary>
        public static void RemoveSelectedSerialFromPick(SAPbouiCOM.Form frm, int pickItemPos)
        {
            SAPbouiCOM.Grid batchSerialGrid = (SAPbouiCOM.Grid)frm.Items.Item("grdSelSer").Specific;

            if (batchSerialGrid.Rows.SelectedRows.Count > 0)
            {
                // Freeze is called before the try, and the finally unfreezes the form whether
                // removal succeeds or an exception propagates; there is no catch, so errors reach
                // the caller.
                frm.Freeze(true);
                try
                {
                    SAPbouiCOM.DataTable selTable = frm.DataSources.DataTables.Item("dtSelSer");


                    var pOrderUdo = (IPickOrder)FormDataHolder.GetResource(frm.UniqueID, "pOrderUdo");

                    SAPbouiCOM.DataTable dtHvPickItems = frm.DataSources.DataTables.Item("dtPickItms");

                    int itemLineNum = dtHvPickItems.GetValue("LineNum", pickItemPos);

                    for (int line = 0; line < pOrderUdo.RequiredItems.Count; line++)
                    {
                        pOrderUdo.RequiredItems.SetCurrentLine(line);
                        if (pOrderUdo.RequiredItems.U_LineNum == itemLineNum)
                        {
                            break;
                        }
                    }


                    var serialToRemoveCount = batchSerialGrid.Rows.SelectedRows.Count;

                    var removedSerialCount = 0;

                    var lockedSerialExists = false;

                    var refreshSerials = false;

                    List<int> sysPositionsToRemove = new List<int>();

                    List<int> sysNumbersToRemove = new List<int>();


                    // All selected SysNum values are gathered from dtSelSer before the object is
                    // changed.
                    for (int selectionNumber = 0; selectionNumber < serialToRemoveCount; selectionNumber++)
                    {
                        int serialPos = batchSerialGrid.GetDataTableRowIndex(batchSerialGrid.Rows.SelectedRows.Item(selectionNumber, SAPbouiCOM.BoOrderType.ot_RowOrder));
                        int sysNum = selTable.GetValue("SysNum", serialPos);
                        sysNumbersToRemove.Add(sysNum);
                    }


                    // Every SerialNumbers line whose SystemSerialNumber equals any selected SysNum
                    // is recorded, so one selected row can match several lines; the break stops a
                    // line from being recorded twice when the same SysNum was selected more than
                    // once.
                    for (int line = 0; line < pOrderUdo.RequiredItems.SerialNumbers.Count; line++)
                    {
                        pOrderUdo.RequiredItems.SerialNumbers.SetCurrentLine(line);
                        foreach (var sysNum in sysNumbersToRemove)
                        {
                            if (pOrderUdo.RequiredItems.SerialNumbers.SystemSerialNumber == sysNum)
                            {
                                sysPositionsToRemove.Add(line);
                                break;
                            }
                        }
                    }

                    sysPositionsToRemove.Sort();
                    sysPositionsToRemove.Reverse();
                    for (int i = 0; i < sysPositionsToRemove.Count; i++)
                    {
                        pOrderUdo.RequiredItems.SerialNumbers.SetCurrentLine(sysPositionsToRemove[i]);
                        // A locked line stays in place and only sets the flag, so
                        // removedSerialCount can be lower than the number of matched lines.
                        if (pOrderUdo.RequiredItems.SerialNumbers.Locked == false) // skip locked
                        {
                            pOrderUdo.RequiredItems.SerialNumbers.Remove();
                            removedSerialCount++;
                            refreshSerials = true;
                        }
                        else
                        {
                            lockedSerialExists = true;
                        }
                    }


                    // The reload, counter changes and update mode happen only when at least one
                    // line was removed; for example, TotCreated 5 and OpenQty 2 with two lines
                    // removed become 3 and 4.
                    if (refreshSerials == true)
                    {
                        LoadSerialsForSelectedLine(frm, pickItemPos, false);
                        double totalWithdrawn = dtHvPickItems.GetValue("TotCreated", pickItemPos);
                        totalWithdrawn -= removedSerialCount;
                        dtHvPickItems.SetValue("TotCreated", pickItemPos, totalWithdrawn);
                        double openQty = dtHvPickItems.GetValue("OpenQty", pickItemPos);
                        openQty += removedSerialCount;
                        dtHvPickItems.SetValue("OpenQty", pickItemPos, openQty);
                        frm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }

                    // The locked message appears after any unlocked lines have already been
                    // removed, so a mixed selection is partly applied.
                    if (lockedSerialExists)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_PickOrder_CannotDeleteLockedSerial"), SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error);

                    }
                }
                finally
                {
                    frm.Freeze(false);
                }
            }
            else
            {


                // Reached when nothing is selected in grdSelSer; nothing is changed.
                ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_PickOrder_BatchNotSelectedtoDelete"), SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error);

            }
        }
    }
}
