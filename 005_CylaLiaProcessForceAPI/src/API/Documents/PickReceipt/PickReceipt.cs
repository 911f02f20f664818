/*
 * Implements the pick receipt as a UDO bean over header table DORBEFEN_OPRE, with four child
 * collections on tables DORBEFEN_PRE1 to DORBEFEN_PRE4 that the constructor registers with the
 * header. The typed properties read and write through the bean's Get and Set, while each line
 * number comes from LineId. Two checks run over the whole document. ValidatePickedItemsQuantity
 * throws on the first serial or batch line whose picked lines do not add up.
 * ValidateInventoryLimit collects warnings per item and destination warehouse against the
 * warehouse maximum. Required lines also expose a branch name computed from their destination
 * warehouse.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using System.Linq;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.API.Documents.PickReceipt
{
    [UDOObject(ObjectTypes.PickReceipt, ObjectTypes.Document_PickReceipt, ObjectTypes.ProductionReceiptPickReceipt, ObjectTypes.otDocumentPickReceipt, ObjectTypes.doPickReceipt)]
    public partial class PickReceipt : UDOBean, IPickReceipt
    {
        private readonly PickReceiptRequiredItems requiredItems;
        private readonly PickReceiptPickedItems pickedItems;
        private readonly PickReceiptRelations relations;
        private readonly PickReceiptBinAllocations binAllocations;

        /// <summary>
        /// The token goes to the base bean and is the Token that the validations and lookups below
        /// pass to their queries.
        /// </summary>
        public PickReceipt(string token) : base(token)
        {
            // Each child is registered under its collection name and kept in a readonly field, so
            // the collection properties return the same objects for the bean's whole lifetime.
            requiredItems = RegisterChild(new PickReceiptRequiredItems(this), "RequiredItems");
            pickedItems = RegisterChild(new PickReceiptPickedItems(this), "PickedItems");
            relations = RegisterChild(new PickReceiptRelations(this), "Relations");
            binAllocations = RegisterChild(new PickReceiptBinAllocations(this), "BinAllocations");
        }

        /// <summary>
        /// UDOCode, TableName and KeyName tie the bean to its UDO, its header table and its key
        /// column; each collection class names its own child table.
        /// </summary>
        public override string UDOCode
        {
            get { return "DORBEFEN_PickReceipt"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OPRE"; }
        }

        public override string KeyName
        {
            get { return "DocEntry"; }
        }

        /// <summary>
        /// Header fields; DocEntry is also the key column named by KeyName.
        /// </summary>
        public int DocEntry { get { return Get<int>(); } set { Set(value); } }
        public int DocNum { get { return Get<int>(); } set { Set(value); } }
        public int Series { get { return Get<int>(); } set { Set(value); } }
        public DateTime U_Date { get { return Get<DateTime>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        public string U_Status { get { return Get<string>(); } set { Set(value); } }

        public IPickReceiptRequiredItems RequiredItems
        {
            get { return requiredItems; }
        }

        public IPickReceiptPickedItems PickedItems
        {
            get { return pickedItems; }
        }

        public IPickReceiptRelations Relations
        {
            get { return relations; }
        }

        public IPickReceiptBinAllocations BinAllocations
        {
            get { return binAllocations; }
        }
    }

    public partial class PickReceiptRequiredItems : ChildBeans<IPickReceiptRequiredItems>, IPickReceiptRequiredItems
    {
        // Not a column of its own: the line number is the line's LineId (kept out of the field list).
        int IPickReceiptRequiredItems.U_LineNum { get { return Get<int>("LineId"); } }

        /// <summary>
        /// The master bean passed in is the header, whose Token and other collections the line
        /// methods use.
        /// </summary>
        public PickReceiptRequiredItems(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_PRE1"; }
        }

        public string U_DocType { get { return Get<string>(); } set { Set(value); } }
        public string U_BPCode { get { return Get<string>(); } set { Set(value); } }
        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
        public string U_RevisionCode { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// U_PickedQty is the value that ValidatePickedItemsQuantity compares with the picked lines
        /// and that ValidateInventoryLimit adds to the warehouse stock.
        /// </summary>
        public double U_PlannedQty { get { return Get<double>(); } set { Set(value); } }
        public double U_ReceiptedQty { get { return Get<double>(); } set { Set(value); } }
        public double U_PickedQty { get { return Get<double>(); } set { Set(value); } }
        public string U_SrcWhsCode { get { return Get<string>(); } set { Set(value); } }
        public string U_DstWhsCode { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode2 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode3 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode4 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode5 { get { return Get<string>(); } set { Set(value); } }
        public string U_Project { get { return Get<string>(); } set { Set(value); } }
        public string U_AccCode { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// GetOutputDocumentTypes looks for the base type 999000001 in this field, on lines that
        /// have an item code.
        /// </summary>
        public string U_BaseType { get { return Get<string>(); } set { Set(value); } }
        public int U_BaseEntry { get { return Get<int>(); } set { Set(value); } }
        public int U_BaseLineNo { get { return Get<int>(); } set { Set(value); } }
        public string U_BaseRef { get { return Get<string>(); } set { Set(value); } }
        public double U_Price { get { return Get<double>(); } set { Set(value); } }
        public string U_Classification { get { return Get<string>(); } set { Set(value); } }
        public string U_OprCode { get { return Get<string>(); } set { Set(value); } }
    }

    /// <summary>
    /// Picked lines are matched to required lines through U_ReqItmLn and are filtered with
    /// IsRowFilled before they are counted.
    /// </summary>
    public class PickReceiptPickedItems : ChildBeans<IPickReceiptPickedItems>, IPickReceiptPickedItems
    {
        // Not a column of its own: the line number is the line's LineId (kept out of the field list).
        int IPickReceiptPickedItems.U_LineNum { get { return Get<int>("LineId"); } }

        public PickReceiptPickedItems(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_PRE2"; }
        }

        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
        public int U_LicPlateItemCode { get { return Get<int>(); } set { Set(value); } }
        public string U_Revision { get { return Get<string>(); } set { Set(value); } }
        public int U_SnSysNumber { get { return Get<int>(); } set { Set(value); } }
        public string U_SnDistNumber { get { return Get<string>(); } set { Set(value); } }
        public string U_SnMnfNumber { get { return Get<string>(); } set { Set(value); } }
        public string U_SnLotNumber { get { return Get<string>(); } set { Set(value); } }
        public string U_BnDistNumber { get { return Get<string>(); } set { Set(value); } }
        public double U_Quantity { get { return Get<double>(); } set { Set(value); } }
        public string U_Receipted { get { return Get<string>(); } set { Set(value); } }
        public string U_LplCode { get { return Get<string>(); } set { Set(value); } }
        public string U_BnMnfSerial { get { return Get<string>(); } set { Set(value); } }
        public string U_BnLotNumber { get { return Get<string>(); } set { Set(value); } }
        public DateTime U_BnInDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_BnMnfDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_BnExpDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_BnWExpDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_BnExpTime { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_BnConsDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_BnWConsDate { get { return Get<DateTime>(); } set { Set(value); } }
        public string U_BnStatus { get { return Get<string>(); } set { Set(value); } }
        public string U_BnQCStatus { get { return Get<string>(); } set { Set(value); } }
        public DateTime U_BnInspDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_BnLInspDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_BnNInspDate { get { return Get<DateTime>(); } set { Set(value); } }
        public string U_BnNotes { get { return Get<string>(); } set { Set(value); } }
        public string U_SupNumber { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        public DateTime U_BestBefDate { get { return Get<DateTime>(); } set { Set(value); } }
        public string U_Origin { get { return Get<string>(); } set { Set(value); } }
        public string U_Location { get { return Get<string>(); } set { Set(value); } }
        public int U_ReqItmLn { get { return Get<int>(); } set { Set(value); } }
    }

    /// <summary>
    /// Declares no fields of its own, only its table name.
    /// </summary>
    public class PickReceiptRelations : ChildBeans<IPickReceiptRelations>, IPickReceiptRelations
    {
        public PickReceiptRelations(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_PRE3"; }
        }

    }

    public partial class PickReceiptBinAllocations : ChildBeans<IPickReceiptBinAllocations>, IPickReceiptBinAllocations
    {
        public PickReceiptBinAllocations(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_PRE4"; }
        }

        /// <summary>
        /// U_SnAndBnLine links the allocation to a picked line's LineId; U_Quantity is the part of
        /// that picked line's quantity placed in bin U_BinAbsEntry.
        /// </summary>
        public int U_BinAbsEntry { get { return Get<int>(); } set { Set(value); } }
        public double U_Quantity { get { return Get<double>(); } set { Set(value); } }
        public int U_SnAndBnLine { get { return Get<int>(); } set { Set(value); } }
    }
}

namespace CylaLia.ProcessForce.API.Documents.PickReceipt
{
    public partial class PickReceipt
    {
        /// <summary>
        /// Checks each required line of a serial or batch managed item: its picked quantity must equal
        /// the quantities of its picked lines (those pointing to it by U_ReqItmLn) not yet receipted.
        /// A mismatch throws SerialNumberQuantityMissMatchException or BatchNumberQuantityMissMatchException,
        /// on which the screen opens the line's selector.
        /// </summary>
        // A judgement: the sums are those the pick receipt helper compares when it generates picked lines.
        public void ValidatePickedItemsQuantity()
        {
            // Only filled picked lines count; the list is built once and reused for every required
            // line instead of walking the collection again for each line.
            var picked = PickedItems.Where(p => ((PickReceiptPickedItems)p).IsRowFilled()).ToList();
            foreach (IPickReceiptRequiredItems line in RequiredItems)
            {
                // Lines without an item code are skipped before the item's manage type is looked
                // up.
                if (string.IsNullOrEmpty(line.U_ItemCode))
                    continue;
                string manageType = ItemUtils.GetItemManageType(Token, line.U_ItemCode);
                // Only items with manage type "S" or "B" are checked; any other type passes.
                if (manageType != "S" && manageType != "B")
                    continue;
                decimal sum = picked.Where(p => p.U_ReqItmLn == line.U_LineNum && !"Y".Equals(p.U_Receipted, StringComparison.InvariantCultureIgnoreCase)).Sum(p => (decimal)p.U_Quantity);
                // Both sides are converted to decimal before an exact equality test, so a line
                // with no picked lines passes only when its U_PickedQty is 0.
                if (sum == (decimal)line.U_PickedQty)
                    continue;
                string message = string.Format("Line {0}, item {1}: the picked {2} numbers' quantity {3} does not match the picked quantity {4}.",
                    line.U_LineNum, line.U_ItemCode, manageType == "S" ? "serial" : "batch", sum, line.U_PickedQty);
                // The check stops at the first mismatching line: a serial item throws the serial
                // exception, and the only other type that reaches here, batch, throws the batch
                // one.
                if (manageType == "S")
                    throw new SerialNumberQuantityMissMatchException(message);
                throw new BatchNumberQuantityMissMatchException(message);
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.PickReceipt
{
    public partial class PickReceipt
    {
        /// <summary>
        /// The receipt's lines against the maximum stock of their items in their destination warehouses
        /// (OITW.MaxStock, where one is set): a warning for each item and warehouse whose stock on hand
        /// and the receipt's picked quantities there would exceed it. The screen asks about each warning
        /// before it saves.
        /// </summary>
        // A judgement: no file names the limit; the client's warehouse maximum is the inventory limit the
        // item keeps, and the receipt's picked quantities (summed per item and warehouse) are what it adds.
        public Result ValidateInventoryLimit()
        {
            // Warnings build up in one Result and nothing is thrown; an empty Result means each
            // item and warehouse pair is within its maximum or has none.
            var result = new Result();
            // Keyed by item code and destination warehouse, so lines of the same item into the
            // same warehouse add up: lines of 5 and 3 of one item into one warehouse give 8.
            var added = new Dictionary<Tuple<string, string>, double>();
            foreach (IPickReceiptRequiredItems line in RequiredItems)
            {
                // Lines with no item, no destination warehouse, or a picked quantity of zero or
                // less add nothing.
                if (string.IsNullOrEmpty(line.U_ItemCode) || string.IsNullOrEmpty(line.U_DstWhsCode) || line.U_PickedQty <= 0)
                    continue;
                var key = Tuple.Create(line.U_ItemCode, line.U_DstWhsCode);
                double quantity;
                // TryGetValue leaves quantity at 0 for a new key, so the first line starts the
                // total.
                added.TryGetValue(key, out quantity);
                added[key] = quantity + line.U_PickedQty;
            }
            foreach (var pair in added)
            {
                var fields = new[] { "ItemCode", "WhsCode" };
                var values = new object[] { pair.Key.Item1, pair.Key.Item2 };
                // A missing row or a null MaxStock reads as 0, and a maximum of 0 or less means no
                // limit, so the pair is skipped without reading the stock.
                double max = QueryManager.ExecuteSimpleQuery<double?>(Token, "OITW", "MaxStock", fields, values) ?? 0;
                if (max <= 0)
                    continue;
                double onHand = QueryManager.ExecuteSimpleQuery<double?>(Token, "OITW", "OnHand", fields, values) ?? 0;
                // Example: a maximum of 100, with 95 on hand and 8 picked, gives 103 > 100 and a
                // warning; with 92 on hand the total is exactly 100, which passes.
                if (onHand + pair.Value > max)
                {
                    result.Add(new Error(string.Format("Item {0}, warehouse {1}: the stock {2} and the received {3} exceed the maximum stock {4}.",
                        pair.Key.Item1, pair.Key.Item2, onHand, pair.Value, max)) { IsWarning = true });
                }
            }
            return result;
        }
    }

    public partial class PickReceiptRequiredItems
    {
        /// <summary>
        /// The name of the branch of the line's destination warehouse (shown, not stored: the line's table
        /// has no branch field); a value set is the one the warehouse gives, so setting it keeps nothing.
        /// </summary>
        public string Branch
        {
            // The branch name is looked up on every read; with no destination warehouse it is
            // empty and no query runs.
            get { return string.IsNullOrEmpty(U_DstWhsCode) ? string.Empty : ItemUtils.GetBranchName(MasterBean.Token, U_DstWhsCode); }
            set { }
        }
    }
}
