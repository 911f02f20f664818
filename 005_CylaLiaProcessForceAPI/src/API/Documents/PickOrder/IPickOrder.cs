using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.PickOrder
{
    /// <summary>Pick order (UDO DORBEFEN_PickOrder, header DORBEFEN_OPOR).</summary>
    public interface IPickOrder : IUDOBean, UIUDOBean
    {
        int DocEntry { get; set; }
        int DocNum { get; set; }
        int Series { get; set; }
        DateTime U_Date { get; set; }
        string U_Remarks { get; set; }
        string U_Status { get; set; }
        IPickOrderRequiredItems RequiredItems { get; }
        IPickOrderPickedItems PickedItems { get; }
        IPickOrderRelations Relations { get; }
        IPickOrderBinAllocations BinAllocations { get; }
    }

    /// <summary>RequiredItems lines (table DORBEFEN_POR1); as a collection, the current line.</summary>
    public partial interface IPickOrderRequiredItems : IUDOChildBean, IEnumerable<IPickOrderRequiredItems>
    {
        /// <summary>The line's number in the document (its LineId), which picked lines name in U_ReqItmLn.</summary>
        int U_LineNum { get; }
        string U_DocType { get; set; }
        string U_BPCode { get; set; }
        string U_ItemCode { get; set; }
        double U_PlannedQty { get; set; }
        double U_IssuedQty { get; set; }
        double U_PickedQty { get; set; }
        string U_Revision { get; set; }
        string U_SrcWhsCode { get; set; }
        string U_DstWhsCode { get; set; }
        string U_OcrCode { get; set; }
        string U_OcrCode2 { get; set; }
        string U_OcrCode3 { get; set; }
        string U_OcrCode4 { get; set; }
        string U_OcrCode5 { get; set; }
        string U_Project { get; set; }
        string U_AccCode { get; set; }
        string U_BaseType { get; set; }
        int U_BaseEntry { get; set; }
        int U_BaseLineNo { get; set; }
        string U_BaseRef { get; set; }
        string U_OprCode { get; set; }
        /// <summary>The name of the line's item (item master data; shown, not stored with the line).</summary>
        string DS_ItemName { get; }
    }

    /// <summary>PickedItems lines (table DORBEFEN_POR2); as a collection, the current line.</summary>
    public partial interface IPickOrderPickedItems : IUDOChildBean, IEnumerable<IPickOrderPickedItems>
    {
        /// <summary>The line's number in the document (its LineId).</summary>
        int U_LineNum { get; }
        string U_ItemCode { get; set; }
        int U_LicPlateItemCode { get; set; }
        string U_Revision { get; set; }
        string U_SerialNo { get; set; }
        int U_SnSysNumber { get; set; }
        string U_SnDistNumber { get; set; }
        string U_SnMnfNumber { get; set; }
        string U_SnLotNumber { get; set; }
        string U_BnDistNumber { get; set; }
        double U_Quantity { get; set; }
        string U_Issued { get; set; }
        string U_LplCode { get; set; }
        int U_ReqItmLn { get; set; }
    }

    /// <summary>Relations lines (table DORBEFEN_POR3); as a collection, the current line.</summary>
    public interface IPickOrderRelations : IUDOChildBean, IEnumerable<IPickOrderRelations>
    {
    }

    /// <summary>BinAllocations lines (table DORBEFEN_POR5); as a collection, the current line.</summary>
    public partial interface IPickOrderBinAllocations : IUDOChildBean, IEnumerable<IPickOrderBinAllocations>
    {
        int U_BinAbsEntry { get; set; }
        double U_Quantity { get; set; }
        int U_SnAndBnLine { get; set; }
    }
}
