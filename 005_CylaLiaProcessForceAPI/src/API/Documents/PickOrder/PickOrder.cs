/*
 * Maps the pick order document onto its header table and four line tables. The PickOrder bean
 * exposes the header fields, and its constructor creates one child collection per line table. Each
 * collection reads and writes its line fields through Get and Set and names its own table. Picked
 * lines point back to required lines through U_ReqItmLn, and bin allocations point to picked lines
 * through U_SnAndBnLine. GetPickedItemsLineNumbers follows the first of these links in the saved
 * database rows, not in the lines held in memory.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.PickOrder
{
    [UDOObject(ObjectTypes.PickOrder, ObjectTypes.Document_PickOrder, ObjectTypes.cPickOrder, ObjectTypes.PICK_ORDER, ObjectTypes.Pick_Order, ObjectTypes.DocumentPickOrder, ObjectTypes.DORBEFEN_OPickOrder, ObjectTypes.DORBEFEN_OPOR)]
    public partial class PickOrder : UDOBean, IPickOrder
    {
        /// <summary>
        /// Kept as the concrete collection types, which carry methods the interfaces lack. The
        /// interface properties below hand out these same instances, so code that casts them back,
        /// as the allocation methods do, reaches the registered collections.
        /// </summary>
        private readonly PickOrderRequiredItems requiredItems;
        private readonly PickOrderPickedItems pickedItems;
        private readonly PickOrderRelations relations;
        private readonly PickOrderBinAllocations binAllocations;

        public PickOrder(string token) : base(token)
        {
            // Each child gets this bean as its master, which is how line code reaches the
            // document's token, DocEntry and sibling collections. The child returned by
            // RegisterChild is the one kept in the field.
            requiredItems = RegisterChild(new PickOrderRequiredItems(this), "RequiredItems");
            pickedItems = RegisterChild(new PickOrderPickedItems(this), "PickedItems");
            relations = RegisterChild(new PickOrderRelations(this), "Relations");
            binAllocations = RegisterChild(new PickOrderBinAllocations(this), "BinAllocations");
        }

        /// <summary>
        /// The header's UDO code, table and key. DocEntry, the key, is also what each line's
        /// DocEntry property returns.
        /// </summary>
        public override string UDOCode
        {
            get { return "DORBEFEN_PickOrder"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OPOR"; }
        }

        public override string KeyName
        {
            get { return "DocEntry"; }
        }

        public int DocEntry { get { return Get<int>(); } set { Set(value); } }
        public int DocNum { get { return Get<int>(); } set { Set(value); } }
        public int Series { get { return Get<int>(); } set { Set(value); } }
        public DateTime U_Date { get { return Get<DateTime>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        public string U_Status { get { return Get<string>(); } set { Set(value); } }

        /// <summary>
        /// Each read returns the same instance, so a current line set through one reference is the
        /// current line for every caller.
        /// </summary>
        public IPickOrderRequiredItems RequiredItems
        {
            get { return requiredItems; }
        }

        public IPickOrderPickedItems PickedItems
        {
            get { return pickedItems; }
        }

        public IPickOrderRelations Relations
        {
            get { return relations; }
        }

        public IPickOrderBinAllocations BinAllocations
        {
            get { return binAllocations; }
        }
    }

    public partial class PickOrderRequiredItems : ChildBeans<IPickOrderRequiredItems>, IPickOrderRequiredItems
    {
        // Not a column of its own: the line number is the line's LineId (kept out of the field list).
        int IPickOrderRequiredItems.U_LineNum { get { return Get<int>("LineId"); } }

        /// <summary>
        /// The master bean is passed on to the base, where line code reads it back as MasterBean.
        /// </summary>
        public PickOrderRequiredItems(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_POR1"; }
        }

        public string U_DocType { get { return Get<string>(); } set { Set(value); } }
        public string U_BPCode { get { return Get<string>(); } set { Set(value); } }
        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
        public double U_PlannedQty { get { return Get<double>(); } set { Set(value); } }
        public double U_IssuedQty { get { return Get<double>(); } set { Set(value); } }
        public double U_PickedQty { get { return Get<double>(); } set { Set(value); } }
        public string U_Revision { get { return Get<string>(); } set { Set(value); } }
        public string U_SrcWhsCode { get { return Get<string>(); } set { Set(value); } }
        public string U_DstWhsCode { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode2 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode3 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode4 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode5 { get { return Get<string>(); } set { Set(value); } }
        public string U_Project { get { return Get<string>(); } set { Set(value); } }
        public string U_AccCode { get { return Get<string>(); } set { Set(value); } }
        public string U_BaseType { get { return Get<string>(); } set { Set(value); } }
        public int U_BaseEntry { get { return Get<int>(); } set { Set(value); } }
        public int U_BaseLineNo { get { return Get<int>(); } set { Set(value); } }
        public string U_BaseRef { get { return Get<string>(); } set { Set(value); } }
        public string U_OprCode { get { return Get<string>(); } set { Set(value); } }

        /// <summary>
        /// Looked up on every read, with no cached value. An empty item code gives an empty string
        /// without any lookup.
        /// </summary>
        public string DS_ItemName
        {
            get { return string.IsNullOrEmpty(U_ItemCode) ? string.Empty : CylaLia.Core.DI.Tools.ItemUtils.GetItemName(string.Empty, U_ItemCode); }
        }

        /// <summary>
        /// The line numbers (LineId) of the picked lines that the pick order saved for the required
        /// line given, in their order.
        /// </summary>
        public List<int> GetPickedItemsLineNumbers(int requiredItemLineNo, int docEntry)
        {
            // Without saved picked lines for the required line, the list stays empty.
            var lineNumbers = new List<int>();
            // The query sees only rows already stored. Picked lines added in memory but not yet
            // saved are not counted, and neither are the in-memory changes to U_ReqItmLn.
            using (var rs = new CylaLia.Core.DI.Database.CTRecordset(string.Empty))
            {
                rs.DoQuery("SELECT T0.\"LineId\" FROM \"@DORBEFEN_POR2\" T0 WHERE T0.\"DocEntry\" = @p0 AND T0.\"U_ReqItmLn\" = @p1 ORDER BY T0.\"LineId\"",
                    docEntry, requiredItemLineNo);
                // The loop walks the recordset until EoF. MoveNext must run on each pass, or the
                // loop never ends.
                while (!rs.EoF)
                {
                    // The single selected column is read by position 0 and converted to int.
                    lineNumbers.Add(System.Convert.ToInt32(rs.Fields.Item(0).Value));
                    rs.MoveNext();
                }
            }
            return lineNumbers;
        }
    }

    public partial class PickOrderPickedItems : ChildBeans<IPickOrderPickedItems>, IPickOrderPickedItems
    {
        // Not a column of its own: the line number is the line's LineId (kept out of the field list).
        int IPickOrderPickedItems.U_LineNum { get { return Get<int>("LineId"); } }

        public PickOrderPickedItems(UDOBean masterBean) : base(masterBean)
        {
        }

        /// <summary>
        /// Picked lines name their required line by its LineId in U_ReqItmLn.
        /// </summary>
        public override string TableName
        {
            get { return "DORBEFEN_POR2"; }
        }

        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
        public int U_LicPlateItemCode { get { return Get<int>(); } set { Set(value); } }
        public string U_Revision { get { return Get<string>(); } set { Set(value); } }
        public string U_SerialNo { get { return Get<string>(); } set { Set(value); } }
        public int U_SnSysNumber { get { return Get<int>(); } set { Set(value); } }
        public string U_SnDistNumber { get { return Get<string>(); } set { Set(value); } }
        public string U_SnMnfNumber { get { return Get<string>(); } set { Set(value); } }
        public string U_SnLotNumber { get { return Get<string>(); } set { Set(value); } }
        public string U_BnDistNumber { get { return Get<string>(); } set { Set(value); } }
        public double U_Quantity { get { return Get<double>(); } set { Set(value); } }
        public string U_Issued { get { return Get<string>(); } set { Set(value); } }
        public string U_LplCode { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// Holds the LineId (U_LineNum) of the required line that this picked line serves. Zero
        /// matches no saved required line.
        /// </summary>
        public int U_ReqItmLn { get { return Get<int>(); } set { Set(value); } }
    }

    /// <summary>
    /// Has no line fields of its own beyond the table name, so it carries only what the base
    /// collection provides.
    /// </summary>
    public class PickOrderRelations : ChildBeans<IPickOrderRelations>, IPickOrderRelations
    {
        public PickOrderRelations(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_POR3"; }
        }

    }

    public partial class PickOrderBinAllocations : ChildBeans<IPickOrderBinAllocations>, IPickOrderBinAllocations
    {
        public PickOrderBinAllocations(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_POR5"; }
        }

        /// <summary>
        /// U_SnAndBnLine names a picked line by its LineId. The allocation methods treat a last
        /// line whose U_BinAbsEntry is 0 as empty and fill it before adding a new one.
        /// </summary>
        public int U_BinAbsEntry { get { return Get<int>(); } set { Set(value); } }
        public double U_Quantity { get { return Get<double>(); } set { Set(value); } }
        public int U_SnAndBnLine { get { return Get<int>(); } set { Set(value); } }
    }
}
