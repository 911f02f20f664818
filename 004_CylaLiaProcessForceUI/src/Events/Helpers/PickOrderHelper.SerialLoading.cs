/*
 * Fills a pick order's serial-number selector form, which is built from SAP Business One UI data
 * tables and grids. CopyPickItemsToSerialsSelectorForm lists the order's serial-managed required
 * items with their quantities and clicks the grid row of the chosen line.
 * LoadSerialsForSelectedLine reads the item, warehouse and line number from a row of that list. It
 * queries the serials into the available grid and, when unissued picked lines already carry
 * serials, loads those into the selected grid with their bin allocations. The pick order it uses
 * is the one held in FormDataHolder under "pOrderUdo".
 */
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.API.Resources.PickAndPack;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    internal partial class PickOrderHelper
    {
        /// <summary>
        /// Rebuilds dtPickItms with one row per required item whose item is serial-managed ("S").
        /// selectedLine indexes all required items, but grid rows exist only for serial items, so j
        /// counts the serial rows before the selected one. Example: items A (not serial), B and C
        /// (serial), selectedLine 2. B makes j 1 and C sets the found flag, so row 1 (C) is
        /// clicked. If the selected item is not serial, j ends equal to the row count and nothing
        /// is clicked.
        /// </summary>
        private static void CopyPickItemsToSerialsSelectorForm(SAPbouiCOM.Form frm, IPickOrder udo, int selectedLine)
        {
            // Freezing stops a repaint on each SetValue, and the finally block unfreezes the form
            // even when a lookup throws.
            frm.Freeze(true);
            try
            {
                SAPbouiCOM.DataTable dtItems = frm.DataSources.DataTables.Item("dtPickItms");
                SAPbouiCOM.Grid Items = ((SAPbouiCOM.Grid)(frm.Items.Item("grdItms").Specific));
                dtItems.Rows.Clear();
                int i = 0;
                int j = 0;
                bool selectionedLineFound = false;
                foreach (var itm in udo.RequiredItems)
                {
                    var itemCode = itm.U_ItemCode;
                    if (!string.IsNullOrEmpty(itemCode))
                    {
                        if (ItemUtils.GetItemManageType(string.Empty, itemCode) == "S")
                        {
                            dtItems.Rows.Add();
                            var rowIndex = dtItems.Rows.Count - 1;
                            // Counts the serial lines where any of the three numbers is filled, so
                            // blank lines are not reported in TotCreated.
                            double SerialNumbers = 0;
                            for (int SerialsIndex = 0; SerialsIndex < itm.SerialNumbers.Count; SerialsIndex++)
                            {
                                itm.SerialNumbers.SetCurrentLine(SerialsIndex);
                                if (!string.IsNullOrEmpty(itm.SerialNumbers.BatchID) || !string.IsNullOrEmpty(itm.SerialNumbers.InterialSerialNumber) || !string.IsNullOrEmpty(itm.SerialNumbers.manufacturerSerialNumber))
                                    SerialNumbers++;
                            }
                            // Only picked lines for this required line that are not yet issued
                            // reduce the open quantity. Example: U_PickedQty 5 with unissued
                            // picked lines of 2 and 1 gives 2. A negative result is shown as 0.
                            var pickedQty = udo.PickedItems.Where(pi => pi.U_ReqItmLn == itm.U_LineNum && pi.U_Issued != "Y").Sum(pi => pi.U_Quantity);
                            var openQty = itm.U_PickedQty - pickedQty;
                            dtItems.SetValue("ItemCode", rowIndex, itm.U_ItemCode);
                            dtItems.SetValue("ItemName", rowIndex, itm.DS_ItemName);
                            dtItems.SetValue("WhsCode", rowIndex, itm.U_SrcWhsCode);
                            dtItems.SetValue("DocQty", rowIndex, itm.U_PlannedQty);
                            dtItems.SetValue("OpenQty", rowIndex, openQty>0?openQty:0);
                            dtItems.SetValue("IssuedQty", rowIndex, itm.U_IssuedQty);
                            dtItems.SetValue("TotCreated", rowIndex, SerialNumbers);
                            dtItems.SetValue("LineNum", rowIndex, itm.U_LineNum);
                            if (!selectionedLineFound && i != selectedLine)
                                j++;
                            else
                                selectionedLineFound = true;
                        }
                    }
                    // i advances for every required item, because selectedLine indexes them all.
                    i++;

                }
                // Clicks column 0 only when j is a valid row index.
                if (j > -1 && j < dtItems.Rows.Count)
                    Items.Columns.Item(0).Click(j, false);
            }
            finally
            {
                frm.Freeze(false);
            }
        }



        /// <summary>
        /// Pass formFreeze false when the caller has already frozen the form and will unfreeze it
        /// itself.
        /// </summary>
        [Log]
        public static void LoadSerialsForSelectedLine(SAPbouiCOM.Form frm, int selectedRow, bool formFreeze = true)
        {
            if (formFreeze)
                frm.Freeze(true);
            try
            {
                SAPbouiCOM.DataTable dtItems = frm.DataSources.DataTables.Item("dtPickItms");
                SAPbouiCOM.DataTable dtSeriale = frm.DataSources.DataTables.Item("dtSerials");
                SAPbouiCOM.DataTable dtSelectedSeriale = frm.DataSources.DataTables.Item("dtSelSer");
                SAPbouiCOM.DataTable dtTmp = frm.DataSources.DataTables.Item("dtTmp");
                SAPbouiCOM.DataTable dtSelTmp = frm.DataSources.DataTables.Item("dtSelTmp");
                string itemCode = dtItems.GetValue("ItemCode", selectedRow);
                string whsCode = dtItems.GetValue("WhsCode", selectedRow);
                int lineNum = dtItems.GetValue("LineNum", selectedRow);
                // A bin-enabled warehouse selects the query that returns bin columns, and the
                // BinAbs and BinCode columns are shown only in that case.
                bool useBin = ItemUtils.CkeckBinEbabledWarehouse(string.Empty, whsCode);
                string queryTxt = useBin ? PickAndPackResourceManager.GetResurce("SerialsQueryWithBinLocations") : PickAndPackResourceManager.GetResurce("SerialsQuery");
                string queryTxt2 = string.Empty;
                List<ICustomField> additionalFields = UDFTools.GetUDFFromSystemTable(string.Empty, "OSRN", new List<string>() { "ExpiryTime" });

                StringBuilder sbFieldsQueryPart = new StringBuilder();

                foreach (ICustomField uf in additionalFields)
                {
                    // Each UDF from OSRN becomes an extra column such as , T0."U_X" as "X", and
                    // this text fills the {0} placeholder of the query.
                    sbFieldsQueryPart.AppendFormat(", T0.\"U_{0}\" as \"{0}\"", uf.GetName());
                }
                IPickOrder pOrder = (IPickOrder)FormDataHolder.GetResource(frm.UniqueID, "pOrderUdo");
                // Moves the RequiredItems cursor to the line matching lineNum. If no line matches,
                // the cursor stays on the last line.
                for (var i = 0; i < pOrder.RequiredItems.Count; i++)
                {
                    pOrder.RequiredItems.SetCurrentLine(i);
                    if (pOrder.RequiredItems.U_LineNum == lineNum)
                        break;
                }
                // This query is deferred, so it is evaluated again by Count, Select and the
                // foreach. Each time it compares against the RequiredItems line current at that
                // moment.
                var lAllocatedSN = (from pi in pOrder.PickedItems
                                    where pi.U_ReqItmLn == pOrder.RequiredItems.U_LineNum && pi.U_Issued != "Y" &&
                                    (!string.IsNullOrEmpty(pi.U_SnLotNumber) || !string.IsNullOrEmpty(pi.U_SnDistNumber) || !string.IsNullOrEmpty(pi.U_SnMnfNumber))
                                    select new { SnSysNumber = pi.U_SnSysNumber, ItmLn = pi.U_LineNum });
                // Splits the serials into two sets. Example: allocated SysNumbers 12 and 15 make
                // the main query NOT IN (12,15) and the second query IN (12,15). With no
                // allocations, queryTxt2 stays empty and only the available grid is filled.
                if (lAllocatedSN.Count() > 0)
                {
                    string snIds = string.Join(",", lAllocatedSN.Select(x => x.SnSysNumber));
                    queryTxt2 = queryTxt + string.Format(@" AND t1.""SysNumber"" IN ({0})", snIds);
                    queryTxt = queryTxt + string.Format(@" AND t1.""SysNumber"" NOT IN ({0})", snIds);
                }
                // The item, warehouse and pick order go in as parameters; {0} takes the UDF columns.
                var serials = new Core.DI.Database.QueryManager { CommandText = string.Format(queryTxt, sbFieldsQueryPart.ToString()) };
                serials.AddParameter("ItemCode", itemCode);
                serials.AddParameter("WhsCode", whsCode);
                serials.AddParameter("DocEntry", pOrder.DocEntry);
                // All four tables are cleared first, so serials from a previously selected line do
                // not stay in either grid.
                dtTmp.Rows.Clear();
                dtSeriale.Rows.Clear();
                dtSelTmp.Rows.Clear();
                dtSelectedSeriale.Rows.Clear();
                dtTmp.ExecuteQuery(serials.GetPreparedSQL());
                Grid grid = (Grid)frm.Items.Item("grdSerials").Specific;
                grid.Columns.Item("BinAbs").Visible = useBin;
                grid.Columns.Item("BinCode").Visible = useBin;

                // dtTmp receives the query result and is then copied into dtSerials as data only.
                string serializedXML = dtTmp.SerializeAsXML(BoDataTableXmlSelect.dxs_DataOnly);
                dtSeriale.LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, serializedXML);
                if (!string.IsNullOrEmpty(queryTxt2))
                {
                    serials.CommandText = string.Format(queryTxt2, sbFieldsQueryPart.ToString());
                    dtSelTmp.ExecuteQuery(serials.GetPreparedSQL());
                    Grid gridSel = (Grid)frm.Items.Item("grdSelSer").Specific;
                    gridSel.Columns.Item("BinAbs").Visible = useBin;
                    gridSel.Columns.Item("BinCode").Visible = useBin;
                    ((SAPbouiCOM.EditTextColumn)gridSel.Columns.Item("BinCode")).ChooseFromListUID = "CFL_Bin";
                    ((SAPbouiCOM.EditTextColumn)gridSel.Columns.Item("BinCode")).ChooseFromListAlias = "BinCode";
                    UITools.AddYellowArrowToGrid(gridSel, "BinCode", "4");

                    // Keyed by the SysNumber text. Dictionary.Add throws if two allocated picked
                    // lines share a SysNumber that both have a bin allocation.
                    Dictionary<string, Tuple<int, string>> dBinAllocations = new Dictionary<string, Tuple<int, string>>();
                    foreach (var serial in lAllocatedSN)
                    {
                        // Takes the first bin allocation that snFilter accepts for this serial.
                        // Serials with none are left out of the map.
                        var binAllocation = pOrder.BinAllocations.Where(x => snFilter(x, serial)).FirstOrDefault();
                        if (binAllocation != null)
                            dBinAllocations.Add(serial.SnSysNumber.ToString(), new Tuple<int, string>(binAllocation.U_BinAbsEntry, binAllocation.BinCode));
                    }
                    // The selected rows are serialized with column definitions.
                    // AddBinLocationToSelectedSerials receives this XML only when at least one
                    // serial has a bin allocation.
                    string txt = dtSelTmp.SerializeAsXML(BoDataTableXmlSelect.dxs_All);
                    if (dBinAllocations.Count() > 0)
                    {
                        txt = AddBinLocationToSelectedSerials(txt, dBinAllocations);
                    }
                    dtSelectedSeriale.LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, txt);
                }
            }
            finally
            {
                // Unfreezes only if this method did the freezing.
                if (formFreeze)
                    frm.Freeze(false);
            }
        }
    }
}
