using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.PickReceipt
{
    [UDOObject(ObjectTypes.PickReceipt, ObjectTypes.Document_PickReceipt, ObjectTypes.ProductionReceiptPickReceipt, ObjectTypes.otDocumentPickReceipt, ObjectTypes.doPickReceipt)]
    public partial class PickReceipt : UDOBean, IPickReceipt
    {
        private readonly PickReceiptRequiredItems requiredItems;
        private readonly PickReceiptPickedItems pickedItems;
        private readonly PickReceiptRelations relations;
        private readonly PickReceiptBinAllocations binAllocations;

        public PickReceipt(string token) : base(token)
        {
            requiredItems = RegisterChild(new PickReceiptRequiredItems(this), "RequiredItems");
            pickedItems = RegisterChild(new PickReceiptPickedItems(this), "PickedItems");
            relations = RegisterChild(new PickReceiptRelations(this), "Relations");
            binAllocations = RegisterChild(new PickReceiptBinAllocations(this), "BinAllocations");
        }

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
        public string U_BaseType { get { return Get<string>(); } set { Set(value); } }
        public int U_BaseEntry { get { return Get<int>(); } set { Set(value); } }
        public int U_BaseLineNo { get { return Get<int>(); } set { Set(value); } }
        public string U_BaseRef { get { return Get<string>(); } set { Set(value); } }
        public double U_Price { get { return Get<double>(); } set { Set(value); } }
        public string U_Classification { get { return Get<string>(); } set { Set(value); } }
        public string U_OprCode { get { return Get<string>(); } set { Set(value); } }
    }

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

        public int U_BinAbsEntry { get { return Get<int>(); } set { Set(value); } }
        public double U_Quantity { get { return Get<double>(); } set { Set(value); } }
        public int U_SnAndBnLine { get { return Get<int>(); } set { Set(value); } }
    }
}
