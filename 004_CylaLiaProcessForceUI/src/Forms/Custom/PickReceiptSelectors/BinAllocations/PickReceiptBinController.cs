/*
 * Builds an in-memory bin allocation model from a pick receipt's required and picked items, shows
 * it on a bin allocation form, lets the user edit bins and quantities, and writes the result back
 * into the pick receipt's bin allocation rows. State for each open form sits in three static
 * dictionaries keyed by the form's UniqueID: the allocation model, the pick it came from, and the
 * parent form's UID. One of the Fill methods must run first to register a form. After that, Move,
 * UpdateBinCode, AddBins and UpdateBinAllocationQuantity change the cached model and call
 * ReloadForm to redraw it. UpdatePickLReceipt copies the model into the pick and refreshes the
 * parent, and ClearParentUDS blanks a parent user data source.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Tools.Converters;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations.Model;
using PostSharp.Patterns.Diagnostics;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using SAPItems = SAPbobsCOM.Items;
using Tools = CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations
{
    /// <summary>
    /// Static controller that keeps no instance state. Every method works on the dictionaries
    /// below, so any form that calls Move, AddBins or the other editors must first be registered by
    /// a Fill method.
    /// </summary>
    internal class PickReceiptBinController
    {
        /// <summary>
        /// Allocation model for each bin allocation form UniqueID. GetUIAllocation reads from it
        /// and throws when a form has no entry. Nothing in this class removes entries, so filling
        /// the same form UID again overwrites its entry.
        /// </summary>
        static Dictionary<string, BinUIAllocation> _cache = new Dictionary<string, BinUIAllocation>();
        /// <summary>
        /// Pick receipt that each form's model was built from. UpdatePickLReceipt writes the edited
        /// allocations back into this object.
        /// </summary>
        static Dictionary<string, IPickReceipt> _pickCache = new Dictionary<string, IPickReceipt>();
        /// <summary>
        /// Parent form UID for each bin allocation form. UpdatePickLReceipt and ClearParentUDS use
        /// it to reach the parent.
        /// </summary>
        static Dictionary<string, string> _parentFormsUids = new Dictionary<string, string>();
        /// <summary>
        /// Filling AlloFromPickcation form
        /// </summary>
        /// <param name="binAllocationForm"></param>
        /// <param name="pick"></param>
        [Log()]
        internal static void FilBinAllocationForm(Form binAllocationForm, IPickReceipt pick, BinManageType manageType, string parentFormUid)
        {
            try
            {
                // Builds the model without choosing a required item row, so the document row shown
                // is whatever the new BinUIAllocation starts at.
                BinUIAllocation allocation = GetBinAllocationFromPick(pick, manageType);
                _cache[binAllocationForm.UniqueID] = allocation;
                _pickCache[binAllocationForm.UniqueID] = pick;
                _parentFormsUids[binAllocationForm.UniqueID] = parentFormUid;
                ReloadForm(binAllocationForm, allocation);
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Registers the form like the overload above, but also opens it on the required item whose
        /// LineNum equals requiredItemLineNum. For Batches it can also preselect a picked line.
        /// </summary>
        internal static void FillBinAllocationForm(Form binAllocationForm, IPickReceipt pick, BinManageType manageType, string parentFormUid, int requiredItemLineNum, int pickedLineIdx = -1)
        {
            try
            {
                BinUIAllocation allocation = GetBinAllocationFromPick(pick, manageType);
                _cache[binAllocationForm.UniqueID] = allocation;
                _pickCache[binAllocationForm.UniqueID] = pick;
                _parentFormsUids[binAllocationForm.UniqueID] = parentFormUid;

                // Searches by LineNum because DocumentRows keeps only required items in
                // bin-enabled warehouses, so its indexes need not match RequiredItems. Example:
                // rows with LineNum 0, 2 and 5 and requiredItemLineNum 2 give CurrentPosition 1.
                // If nothing matches, the position is left unchanged.
                for (int i = 0; i < allocation.DocumentRows.Count; i++)
                {
                    if (allocation.DocumentRows[i].LineNum == requiredItemLineNum)
                    {
                        allocation.CurrentPosition = i;
                        break;
                    }
                }

                // In batch mode the document number label is relabelled, because the PrnNum field
                // then shows the batch number and not the pick's DocNum.
                if (manageType == BinManageType.Batches)
                {
                    ((binAllocationForm.Items.Item("lblDocNo").Specific) as StaticText).Caption =
                            Translation.GetTranslatedMessage("DORBEFEN_BinLications_BatchNoLabel");

                    if (pickedLineIdx > -1)
                    {
                        // Overrides the default picked position for the chosen row, which
                        // GetBinAllocationFromPick set to the first picked line that is not
                        // closed.
                        allocation.DocumentRows[allocation.CurrentPosition].CurrentPosition = pickedLineIdx;
                    }
                }

                ReloadForm(binAllocationForm, allocation);
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Registers a model that already exists and keeps its current positions. Use it to reopen
        /// a form on an allocation the caller already holds, without rebuilding it from the pick.
        /// </summary>
        internal static void FillBinAllocationForm(Form frm, BinUIAllocation binAllocation, IPickReceipt pick, BinManageType manageType, string parentFormUid)
        {
            try
            {
                _cache[frm.UniqueID] = binAllocation;
                _pickCache[frm.UniqueID] = pick;
                _parentFormsUids[frm.UniqueID] = parentFormUid;
                ReloadForm(frm, binAllocation);
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Reloading AlloFromPickcation Form
        /// </summary>
        /// <param name="binAllocationForm"></param>
        /// <param name="allocation"></param>
        [Log]
        public static void ReloadForm(Form binAllocationForm, BinUIAllocation allocation)
        {
            try
            {
                // Freezing stops the form from redrawing for each field change. The finally block
                // unfreezes it even when an index or item lookup throws.
                binAllocationForm.Freeze(true);

                // Every field here comes from the picked line at
                // DocumentRows[CurrentPosition].Picked[PickedCurrentPosition], so both positions
                // must point at existing entries before the form is reloaded.
                binAllocationForm.DataSources.UserDataSources.Item("PrnNum").ValueEx = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BatchSerialorDocNum;
                binAllocationForm.DataSources.UserDataSources.Item("CurrRow").ValueEx = (allocation.GetDisplayCurrentRow()).ToString();
                binAllocationForm.DataSources.UserDataSources.Item("TotRows").ValueEx = (allocation.GetTotalRows()).ToString();
                binAllocationForm.DataSources.UserDataSources.Item("WhsCode").ValueEx = allocation.DocumentRows[allocation.CurrentPosition].WhsCode;
                binAllocationForm.DataSources.UserDataSources.Item("ItemNo").ValueEx = allocation.DocumentRows[allocation.CurrentPosition].ItemCode;
                binAllocationForm.DataSources.UserDataSources.Item("Qty").ValueEx = DoubleConverter.Converter.Convert(allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity);
                binAllocationForm.DataSources.UserDataSources.Item("TotAlloc").ValueEx = DoubleConverter.Converter.Convert(allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].TotalAllocated);
                binAllocationForm.DataSources.UserDataSources.Item("Remain").ValueEx = DoubleConverter.Converter.Convert(allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].RemainingQuantity);
                // The table is cleared and rebuilt from the model on each reload, so edits that
                // were not copied into the model are lost here.
                binAllocationForm.DataSources.DataTables.Item("dtBinAlloc").Rows.Clear();

                for (int i = 0; i < allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Count; i++)
                {
                    binAllocationForm.DataSources.DataTables.Item("dtBinAlloc").Rows.Add();

                    // RowNo is a 1-based display number, while i is the 0-based row index. Row 0
                    // shows as 1.
                    binAllocationForm.DataSources.DataTables.Item("dtBinAlloc").SetValue("RowNo", i, i + 1);
                    binAllocationForm.DataSources.DataTables.Item("dtBinAlloc").SetValue("BinEntry", i, allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[i].BinAbsEntry);
                    // GetBinAllocationFromPick never sets BinCode, so it can be null. An empty
                    // string is written in that case.
                    binAllocationForm.DataSources.DataTables.Item("dtBinAlloc").SetValue("Bin", i, allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[i].BinCode ?? string.Empty);
                    binAllocationForm.DataSources.DataTables.Item("dtBinAlloc").SetValue("Alloc", i, allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[i].Allocated);

                }
                (binAllocationForm.Items.Item("mtxBins").Specific as Matrix).LoadFromDataSourceEx();

                (binAllocationForm.Items.Item("mtxBins").Specific as Matrix).Columns.Item("Alloc").ColumnSetting.SumValue = DoubleConverter.Converter.ConvertToUI(allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Sum(b => b.Allocated));

                // The Alloc column total is computed from the model, not from the grid. When the
                // picked line is closed (its U_Receipted was "Y"), the matrix and both allocation
                // buttons are disabled, so received lines are read-only.
                binAllocationForm.Items.Item("mtxBins").Enabled = !allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Closed;
                binAllocationForm.Items.Item("btnClAlloc").Enabled = !allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Closed;
                binAllocationForm.Items.Item("btnAlloc").Enabled = !allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Closed;
            }
            catch (Exception e)
            {
                throw;
            }
            finally
            {
                // Runs on success and on failure, so the form is never left frozen.
                binAllocationForm.Freeze(false);
            }
        }

        /// <summary>
        /// Building allocation from pick receipt
        /// </summary>
        /// <param name="pick"></param>
        /// <param name="manageType"></param>
        [Log]
        public static BinUIAllocation GetBinAllocationFromPick(IPickReceipt pick, BinManageType manageType)
        {
            try
            {
                // The DocNum is taken from the pick. Only required items that have an item code
                // and a bin-enabled destination warehouse become DocumentRows.
                BinUIAllocation binUIAllocation = new BinUIAllocation(manageType);
                binUIAllocation.DocNum = pick.DocNum.ToString();
                // This is the last index of RequiredItems, and it counts items that are skipped
                // below. Example: 4 required items give 3.
                binUIAllocation.TotalDocumentRows = pick.RequiredItems.Count - 1;
                foreach (var ri in pick.RequiredItems)
                {
                    // Required item lines with an empty item code are skipped entirely and produce
                    // no warehouse lookup.
                    if (!string.IsNullOrEmpty(ri.U_ItemCode))
                    {

                        // A new warehouse COM object is created for each required item that has an
                        // item code. It is released after the bin check, whether or not a row was
                        // added.
                        Warehouses warehouse = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.oWarehouses) as Warehouses;

                        warehouse.GetByKey(ri.U_DstWhsCode);

                        // Items going to warehouses without bin locations get no DocumentRow, so
                        // they never appear on the form.
                        if (warehouse.EnableBinLocations == SAPbobsCOM.BoYesNoEnum.tYES)
                        {


                            // The manage type string is compared with "B" and "S" below to decide
                            // which distribution number the row shows.
                            string srcItemManageType = CylaLia.Core.DI.Tools.ItemUtils.GetItemManageType(string.Empty, ri.U_ItemCode);

                            BinUIAllocationReqItem reqItem = new BinUIAllocationReqItem();
                            reqItem.LineNum = ri.U_LineNum;
                            reqItem.WhsCode = ri.U_DstWhsCode;
                            reqItem.ItemCode = ri.U_ItemCode;

                            // Picked items belong to a required item when their U_ReqItmLn equals
                            // the required item's U_LineNum.
                            foreach (var item in pick.PickedItems.Where(rl => rl.U_ReqItmLn == ri.U_LineNum).ToList())
                            {
                                BinUIAllocationRow binUIAllocationRow = new BinUIAllocationRow();

                                // A batch item is filled in only in Batches mode and a serial item
                                // only in Serials mode. When no branch matches, the row is still
                                // added with default values.
                                if (srcItemManageType == "B" && manageType == BinManageType.Batches)
                                {
                                    binUIAllocationRow.BatchSerialorDocNum = item.U_BnDistNumber;
                                    binUIAllocationRow.ItemNo = item.U_ItemCode;
                                    binUIAllocationRow.Quantity = item.U_Quantity;
                                    binUIAllocationRow.LineNum = item.U_LineNum;
                                    binUIAllocationRow.WhsCode = ri.U_DstWhsCode;
                                    binUIAllocationRow.Closed = item.U_Receipted == "Y";
                                }
                                else if (srcItemManageType == "S" && manageType == BinManageType.Serials)
                                {
                                    binUIAllocationRow.BatchSerialorDocNum = item.U_SnDistNumber;
                                    binUIAllocationRow.ItemNo = item.U_ItemCode;
                                    binUIAllocationRow.Quantity = item.U_Quantity;
                                    binUIAllocationRow.LineNum = item.U_LineNum;
                                    binUIAllocationRow.WhsCode = ri.U_DstWhsCode;
                                    binUIAllocationRow.Closed = item.U_Receipted == "Y";
                                }
                                else if (manageType == BinManageType.None)
                                {
                                    // With no batch or serial management, the pick's own DocNum is
                                    // shown in place of a distribution number.
                                    binUIAllocationRow.BatchSerialorDocNum = pick.DocNum.ToString();
                                    binUIAllocationRow.ItemNo = item.U_ItemCode;
                                    binUIAllocationRow.Quantity = item.U_Quantity;
                                    binUIAllocationRow.LineNum = item.U_LineNum;
                                    binUIAllocationRow.WhsCode = ri.U_DstWhsCode;
                                    binUIAllocationRow.Closed = item.U_Receipted == "Y";
                                }

                                // Existing allocations for this picked line are the pick's bin
                                // allocation rows whose U_SnAndBnLine equals the picked item's
                                // U_LineNum.
                                var tmpItemBinAlos = pick.BinAllocations.Where(ba => ba.U_SnAndBnLine == item.U_LineNum);
                                // With no stored allocations, one row is seeded with a default bin
                                // and 0 allocated. The bin is looked up first in the item's
                                // warehouse data, then in its item group's warehouse data, then in
                                // the destination warehouse.
                                if (tmpItemBinAlos.Count() == 0)
                                {
                                    SAPbobsCOM.Items itemMst = ConnectionHolder.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oItems) as SAPbobsCOM.Items;
                                    int bin = 0;
                                    // The item's warehouse lines are searched for the required
                                    // item's warehouse. The first match's DefaultBin is used, even
                                    // when it is 0.
                                    if (itemMst.GetByKey(binUIAllocationRow.ItemNo))
                                    {
                                        for (int binsCnt = 0; binsCnt < itemMst.WhsInfo.Count; binsCnt++)
                                        {
                                            itemMst.WhsInfo.SetCurrentLine(binsCnt);
                                            if (itemMst.WhsInfo.WarehouseCode == reqItem.WhsCode)
                                            {
                                                bin = itemMst.WhsInfo.DefaultBin;
                                                break;
                                            }
                                        }
                                    }

                                    // A bin of 0 means no default was found at item level, so the
                                    // item group's warehouse lines are tried next.
                                    if (bin == 0)
                                    {
                                        var itemGroupMst = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.oItemGroups) as ItemGroups;
                                        if (itemGroupMst.GetByKey(itemMst.ItemsGroupCode))
                                        {
                                            for (int binsCnt = 0; binsCnt < itemGroupMst.WarehouseInfo.Count; binsCnt++)
                                            {
                                                itemGroupMst.WarehouseInfo.SetCurrentLine(binsCnt);
                                                if (itemGroupMst.WarehouseInfo.WarehouseCode == reqItem.WhsCode)
                                                {
                                                    bin = itemGroupMst.WarehouseInfo.DefaultBin;
                                                    break;
                                                }
                                            }
                                        }
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(itemGroupMst);
                                    }
                                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(itemMst);

                                    // The last fallback is the destination warehouse's DefaultBin.
                                    // If that is also 0, the seeded row has bin entry 0.
                                    if (bin == 0)
                                    {
                                        bin = warehouse.DefaultBin;
                                    }

                                    BinUIAllocationBins binUIAllocationBins = new BinUIAllocationBins();
                                    binUIAllocationBins.BinAbsEntry = bin;
                                    binUIAllocationBins.Allocated = 0;
                                    binUIAllocationRow.BinAllocations.Add(binUIAllocationBins);


                                }
                                else
                                {
                                    // Stored allocations are copied in their order, with their
                                    // saved bin entry and quantity.
                                    foreach (var ba in tmpItemBinAlos)
                                    {
                                        BinUIAllocationBins binUIAllocationBins = new BinUIAllocationBins();
                                        binUIAllocationBins.BinAbsEntry = ba.U_BinAbsEntry;
                                        binUIAllocationBins.Allocated = ba.U_Quantity;
                                        binUIAllocationRow.BinAllocations.Add(binUIAllocationBins);
                                    }

                                    // A trailing row with bin entry 0 is appended. The editors
                                    // treat it as the blank row for entering the next bin.
                                    BinUIAllocationBins binUIAllocationBins1 = new BinUIAllocationBins();
                                    binUIAllocationBins1.BinAbsEntry = 0;
                                    binUIAllocationBins1.Allocated = 0;
                                    binUIAllocationRow.BinAllocations.Add(binUIAllocationBins1);
                                }
                                reqItem.Picked.Add(binUIAllocationRow);
                            }

                            // Selects the first picked line that is not closed. If every picked
                            // line is closed, FirstOrDefault returns null and IndexOf gives -1.
                            // Example: Closed flags [true, false, false] give 1.
                            reqItem.CurrentPosition = reqItem.Picked.IndexOf(
                                reqItem.Picked.FirstOrDefault(x => !x.Closed)
                                );


                            // Added only inside the bin-enabled branch, so DocumentRows can hold
                            // fewer entries than RequiredItems.
                            binUIAllocation.DocumentRows.Add(reqItem);
                        }

                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(warehouse);
                    }
                }

                return binUIAllocation;
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns the cached model for the form. If the form was not registered by a Fill method,
        /// it throws with a translated message.
        /// </summary>
        [Log]
        public static BinUIAllocation GetUIAllocation(Form binAllocationForm)
        {
            try
            {
                if (!_cache.ContainsKey(binAllocationForm.UniqueID))
                {
                    throw new Exception(String.Format(Translation.GetTranslatedMessage("DORBEFEN_InvalidBinAlloc")));
                }
                return _cache[binAllocationForm.UniqueID];
            }
            catch (Exception e)
            {

                throw;
            }
        }

        /// <summary>
        /// Looks up the BinCode column of the OBIN table for the given AbsEntry through
        /// QueryManager.
        /// </summary>
        [Log()]
        public static string GetBinCode(int absEntry)
        {
            try
            {
                return QueryManager.ExecuteSimpleQuery<string>(string.Empty, "OBIN", "BinCode", "AbsEntry", absEntry);
            }
            catch (Exception e)
            {

                throw;
            }
        }

        /// <summary>
        /// Flushes the matrix into dtBinAlloc and checks every grid row, but copies only the Alloc
        /// value of the row at position into the model. The finally block reloads the form even
        /// when a check fails, so the grid is redrawn from the model and the rejected entry
        /// disappears.
        /// </summary>
        [Log]
        public static void UpdateBinAllocationQuantity(Form binAllocationForm, int position)
        {
            try
            {
                if (!_cache.ContainsKey(binAllocationForm.UniqueID))
                {
                    throw new Exception(String.Format(Translation.GetTranslatedMessage("DORBEFEN_InvalidBinAlloc")));
                }

                (binAllocationForm.Items.Item("mtxBins").Specific as Matrix).FlushToDataSource();
                var allocation = _cache[binAllocationForm.UniqueID];
                try
                {
                    DataTable dt = binAllocationForm.DataSources.DataTables.Item("dtBinAlloc");
                    List<BinUIAllocationBins> binUIAllocationBins =
                        new List<BinUIAllocationBins>();
                    for (int row = 0; row < dt.Rows.Count; row++)
                    {
                        // GetValue returns object-typed cell values. They are converted to double,
                        // int and string through these typed assignments.
                        double allocQ = dt.GetValue("Alloc", row);
                        int binEntry = dt.GetValue("BinEntry", row);
                        string binCode = dt.GetValue("Bin", row);

                        BinUIAllocationBins allocationBin = new BinUIAllocationBins();
                        allocationBin.BinAbsEntry = binEntry;
                        allocationBin.Allocated = allocQ;

                        binUIAllocationBins.Add(allocationBin);
                    }
                    // A quantity may not be entered before a bin is chosen: any row with bin entry
                    // 0 and a positive quantity is rejected.
                    if (binUIAllocationBins.Any(bn => bn.BinAbsEntry == 0 && bn.Allocated > 0))
                    {
                        throw new Exception(String.Format(Translation.GetTranslatedMessage("DORBEFEN_BinMustSelFir")));
                    }
                    // Rows that have a bin may not hold a negative quantity. A quantity of 0 is
                    // allowed.
                    if (binUIAllocationBins.Any(bn => bn.BinAbsEntry > 0 && bn.Allocated < 0))
                    {

                        throw new Exception(String.Format(Translation.GetTranslatedMessage("DORBEFEN_AllocQnGreat0")));
                    }
                    // The grid total may not exceed the picked line's Quantity. Example: Quantity
                    // 10 with rows of 4 and 7 sums to 11 and throws; 4 and 6 passes.
                    if (binUIAllocationBins.Sum(bn => bn.Allocated) > allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].Quantity)
                    {
                        throw new Exception(String.Format(Translation.GetTranslatedMessage("DORBEFEN_AllocQnIsTooBig")));
                    }

                    // Only the edited row is copied, using the converted grid value at position.
                    // Other grid rows are checked above but not stored.
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[position].Allocated = Convert.ToDouble(dt.GetValue("Alloc", position));


                    int rowsCount = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Count;
                    var lastBinAllocEntry = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[rowsCount - 1].BinAbsEntry;
                    var lastBinAllocQuantity = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[rowsCount - 1].Allocated;
                    // Once the last row has both a bin and a positive quantity, a new empty row is
                    // appended, so there is always a blank row to type into.
                    if (lastBinAllocEntry > 0 && lastBinAllocQuantity > 0)
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());

                }
                catch (Exception e)
                {
                    throw;
                }
                finally
                {
                    ReloadForm(binAllocationForm, allocation);
                }

            }
            catch (Exception e)
            {

                throw;
            }
        }

        /// <summary>
        /// Sets the bin of the row at binPosition. Picking the same bin again changes nothing. A
        /// bin already used on another row of this picked line is rejected.
        /// </summary>
        [Log()]
        public static void UpdateBinCode(Form binAllocationForm, int binAbsEntry, int binPosition)
        {
            try
            {
                int absEntry = binAbsEntry;
                BinUIAllocation allocation = GetUIAllocation(binAllocationForm);

                if (allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[binPosition].BinAbsEntry == absEntry)
                    return;

                // Prevents duplicates: each bin entry may appear only once among the picked line's
                // allocation rows.
                if (allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Count(b => b.BinAbsEntry == absEntry) > 0)
                {
                    throw new Exception(String.Format(Translation.GetTranslatedMessage("DORBEFEN_BinIsAlreadyAdd")));
                }

                allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[binPosition].BinAbsEntry = absEntry;

                // If the last row now has a bin, an empty row is appended to keep a blank entry
                // row at the end.
                int rowsCount = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Count;
                if (allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[rowsCount - 1].BinAbsEntry > 0)
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());

                ReloadForm(binAllocationForm, allocation);
            }
            catch (Exception e)
            {

                throw;
            }
        }
        /// <summary>
        /// Puts the first selected bin into the row at binPosition and adds the others at the end,
        /// filling the trailing blank row when there is one. Example: rows [101, 0], binPosition 1
        /// and bins [102, 101, 103] give [101, 102, 103, 0], and 101 is reported as a duplicate.
        /// </summary>
        [Log()]
        public static void AddBins(Form binAllocationForm, List<int> binAbNums, int binPosition)
        {
            try
            {
                List<int> binAbsEntriesToAdd = binAbNums;
                BinUIAllocation allocation = GetUIAllocation(binAllocationForm);
                // An empty list returns without any change. The model lookup comes first, so an
                // unregistered form still throws.
                if (!(binAbsEntriesToAdd.Count > 0)) return;

                bool FoundDupplicates = false;

                // The first bin is applied only if it differs from the bin already in that row. If
                // it appears in another row, it is marked as a duplicate and left out.
                if (allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[binPosition].BinAbsEntry
                            != binAbsEntriesToAdd[0])
                {
                    if (allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Count(b => b.BinAbsEntry == binAbsEntriesToAdd[0]) > 0)
                    {
                        FoundDupplicates = true;
                    }
                    else
                    {
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[binPosition].BinAbsEntry = binAbsEntriesToAdd[0];
                    }
                }
                // Bins after the first are each checked against the rows as they stand, including
                // bins added earlier in this loop, so a bin repeated in the list is added once.
                for (int i = 1; i < binAbsEntriesToAdd.Count; i++)
                {
                    if (allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Count(b => b.BinAbsEntry == binAbsEntriesToAdd[i]) > 0)
                    {
                        FoundDupplicates = true;
                        continue;
                    }

                    int rowsCount = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Count;
                    // If the last row already has a bin, a new row is appended. Otherwise the
                    // blank trailing row takes the bin.
                    if (allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[rowsCount - 1].BinAbsEntry > 0)
                    {
                        BinUIAllocationBins binUIAllocationBins = new BinUIAllocationBins();
                        binUIAllocationBins.BinAbsEntry = binAbsEntriesToAdd[i];
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(binUIAllocationBins);
                    }
                    else
                    {
                        allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[rowsCount - 1].BinAbsEntry = binAbsEntriesToAdd[i];
                    }
                }

                int cnt = allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Count;
                if (allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations[cnt - 1].BinAbsEntry > 0)
                    allocation.DocumentRows[allocation.CurrentPosition].Picked[allocation.PickedCurrentPosition].BinAllocations.Add(new BinUIAllocationBins());

                // Duplicates do not stop the operation. They are reported on the status bar as an
                // error-type message after the other bins are applied.
                if (FoundDupplicates)
                    ConnectionHolder.Application.SetStatusBarMessage(String.Format(Translation.GetTranslatedMessage("DORBEFEN_RemDoBinLoc")), BoMessageTime.bmt_Medium, true);

                ReloadForm(binAllocationForm, allocation);
                // Moves the form to update mode unless it is in add mode.
                if (binAllocationForm.Mode != BoFormMode.fm_ADD_MODE)
                    binAllocationForm.Mode = BoFormMode.fm_UPDATE_MODE;
            }
            catch (Exception e)
            {

                throw;
            }
        }
        /// <summary>
        /// Replaces the pick's bin allocation rows for every picked line in the model with the
        /// model's rows, then refreshes the parent form. Rows with bin entry 0, such as the
        /// trailing blank row, are not written.
        /// </summary>
        [Log()]
        public static void UpdatePickLReceipt(Form binAllocationForm)
        {
            try
            {
                // A form with no cached pick returns without error, so calling this on an
                // unregistered form does nothing.
                if (!_pickCache.ContainsKey(binAllocationForm.UniqueID))
                    return;

                var allocation = GetUIAllocation(binAllocationForm);
                var pick = _pickCache[binAllocationForm.UniqueID];

                for (int l = 0; l < allocation.DocumentRows.Count; l++)
                {
                    for (int p = 0; p < allocation.DocumentRows[l].Picked.Count; p++)
                    {
                        // Runs from the end backwards, so deleting a row does not shift the
                        // indexes that are still to be visited.
                        for (int i = pick.BinAllocations.Count - 1; i >= 0; i--)
                        {
                            pick.BinAllocations.SetCurrentLine(i);
                            if (pick.BinAllocations.U_SnAndBnLine == allocation.DocumentRows[l].Picked[p].LineNum)
                            {
                                pick.BinAllocations.DelRowAtPos(i);
                            }
                        }


                        // Positions on the last bin allocation row and calls Add if that row
                        // already has a bin. The assignments below then target a row whose bin
                        // entry is 0.
                        pick.BinAllocations.SetCurrentLine(pick.BinAllocations.Count - 1);
                        if (pick.BinAllocations.U_BinAbsEntry != 0)
                            pick.BinAllocations.Add();

                        for (int b = 0; b < allocation.DocumentRows[l].Picked[p].BinAllocations.Count; b++)
                        {
                            // Rows without a bin are skipped, so blank and unset rows never reach
                            // the pick.
                            if (allocation.DocumentRows[l].Picked[p].BinAllocations[b].BinAbsEntry != 0)
                            {
                                pick.BinAllocations.U_BinAbsEntry = allocation.DocumentRows[l].Picked[p].BinAllocations[b].BinAbsEntry;
                                pick.BinAllocations.U_SnAndBnLine = allocation.DocumentRows[l].Picked[p].LineNum;
                                pick.BinAllocations.U_Quantity = allocation.DocumentRows[l].Picked[p].BinAllocations[b].Allocated;
                                // After each written row, Add is called again so the next
                                // allocation lands in a new row.
                                pick.BinAllocations.Add();
                            }
                        }
                    }

                }
                // Runs only after every picked line's rows have been rewritten, so each required
                // item's SetBinAllocations sees the final rows.
                foreach (var ri in pick.RequiredItems)
                {
                    ((ri as CylaLia.ProcessForce.API.Documents.PickReceipt.PickReceiptRequiredItems)).SetBinAllocations();
                }
                // The parent is found through the UID stored when the form was filled. A form
                // never registered by a Fill method fails here.
                Form parentForm = ConnectionHolder.Application.Forms.Item(_parentFormsUids[binAllocationForm.UniqueID]);
                // In None mode the whole pick is reloaded into the parent form. Serials mode gets
                // no parent refresh here.
                if (allocation.Mode == BinManageType.None)
                    pick.LoadToForm(parentForm);

                if (allocation.Mode == BinManageType.Batches)
                {
                    var grdChild = parentForm.Items.Item("grdItms").Specific as Grid;
                    // Needs a selected row in grdItms. Clicking its first column again refreshes
                    // the parent's view for that row.
                    int srow = grdChild.Rows.SelectedRows.Item(0, BoOrderType.ot_RowOrder);
                    grdChild.Columns.Item(0).Click(srow, false, 0);
                }
                // Marks the parent as changed unless it is in add mode, so the edited pick is
                // saved with the parent.
                if (parentForm.Mode != BoFormMode.fm_ADD_MODE)
                    parentForm.Mode = BoFormMode.fm_UPDATE_MODE;
            }
            catch (Exception e)
            {
                throw;
            }
        }


        /// <summary>
        /// Blanks the parent user data source that matches the allocation mode: AssgForm for None
        /// and udsChild for Batches. In Serials mode nothing is cleared.
        /// </summary>
        [Log()]
        public static void ClearParentUDS(Form binAllocationForm)
        {
            try
            {
                BinUIAllocation allocation = GetUIAllocation(binAllocationForm);
                Form parentForm = ConnectionHolder.Application.Forms.Item(_parentFormsUids[binAllocationForm.UniqueID]);
                if (allocation.Mode == BinManageType.None)
                    parentForm.DataSources.UserDataSources.Item("AssgForm").ValueEx = "";

                if (allocation.Mode == BinManageType.Batches)
                    parentForm.DataSources.UserDataSources.Item("udsChild").ValueEx = "";
            }
            catch (Exception e)
            {

                throw;
            }
        }

        /// <summary>
        /// Moves the current position with the model's Up or Down. Any other direction only redraws
        /// the form.
        /// </summary>
        [Log()]
        public static void Move(Form binAllocationForm, Direction direction)
        {
            try
            {
                BinUIAllocation allocation = GetUIAllocation(binAllocationForm);
                if (direction == Direction.UP)
                {
                    allocation.Up();
                }
                else if (direction == Direction.DOWN)
                {
                    allocation.Down();
                }
                // Runs after every move, so the fields and matrix always show the position that is
                // now selected.
                ReloadForm(binAllocationForm, allocation);
            }
            catch (Exception e)
            {

                throw;
            }
        }
    }
}
