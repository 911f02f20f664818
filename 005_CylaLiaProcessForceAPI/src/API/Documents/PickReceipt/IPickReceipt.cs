/*
 * Declares the pick receipt's header fields and its four line collections as interfaces. Each
 * collection interface is also an enumerable of its own type, so one object serves both as the set
 * of lines and as the line currently selected, and its field properties read or write that current
 * line. Picked lines name the required line they belong to in U_ReqItmLn, and bin allocations name
 * the picked line they belong to in U_SnAndBnLine. The implementing classes match lines on these
 * numbers when they check quantities and build allocations.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.PickReceipt
{
    /// <summary>Pick receipt (UDO DORBEFEN_PickReceipt, header DORBEFEN_OPRE).</summary>
    public interface IPickReceipt : IUDOBean, UIUDOBean
    {
        int DocEntry { get; set; }
        int DocNum { get; set; }
        int Series { get; set; }
        DateTime U_Date { get; set; }
        string U_Remarks { get; set; }
        string U_Status { get; set; }
        /// <summary>
        /// The line collections are get-only: callers add or edit lines through the returned
        /// collection instead of replacing it.
        /// </summary>
        IPickReceiptRequiredItems RequiredItems { get; }
        IPickReceiptPickedItems PickedItems { get; }
        IPickReceiptRelations Relations { get; }
        IPickReceiptBinAllocations BinAllocations { get; }
    }

    /// <summary>RequiredItems lines (table DORBEFEN_PRE1); as a collection, the current line.</summary>
    public partial interface IPickReceiptRequiredItems : IUDOChildBean, IEnumerable<IPickReceiptRequiredItems>
    {
        /// <summary>The line's number in the document (its LineId), which picked lines name in U_ReqItmLn.</summary>
        int U_LineNum { get; }
        string U_DocType { get; set; }
        string U_BPCode { get; set; }
        string U_ItemCode { get; set; }
        string U_RevisionCode { get; set; }
        double U_PlannedQty { get; set; }
        double U_ReceiptedQty { get; set; }
        /// <summary>
        /// The implementation compares U_PickedQty with the unreceipted picked lines for serial or
        /// batch items, and adds it up per item and destination warehouse for the inventory limit
        /// check.
        /// </summary>
        double U_PickedQty { get; set; }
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
        double U_Price { get; set; }
        string U_Classification { get; set; }
        string U_OprCode { get; set; }
    }

    /// <summary>PickedItems lines (table DORBEFEN_PRE2); as a collection, the current line.</summary>
    public interface IPickReceiptPickedItems : IUDOChildBean, IEnumerable<IPickReceiptPickedItems>
    {
        /// <summary>The line's number in the document (its LineId).</summary>
        int U_LineNum { get; }
        string U_ItemCode { get; set; }
        int U_LicPlateItemCode { get; set; }
        string U_Revision { get; set; }
        int U_SnSysNumber { get; set; }
        string U_SnDistNumber { get; set; }
        string U_SnMnfNumber { get; set; }
        string U_SnLotNumber { get; set; }
        string U_BnDistNumber { get; set; }
        double U_Quantity { get; set; }
        /// <summary>
        /// Compared case-insensitively with "Y"; a picked line marked so is left out of the
        /// quantity check against its required line.
        /// </summary>
        string U_Receipted { get; set; }
        string U_LplCode { get; set; }
        string U_BnMnfSerial { get; set; }
        string U_BnLotNumber { get; set; }
        DateTime U_BnInDate { get; set; }
        DateTime U_BnMnfDate { get; set; }
        DateTime U_BnExpDate { get; set; }
        DateTime U_BnWExpDate { get; set; }
        DateTime U_BnExpTime { get; set; }
        DateTime U_BnConsDate { get; set; }
        DateTime U_BnWConsDate { get; set; }
        string U_BnStatus { get; set; }
        string U_BnQCStatus { get; set; }
        DateTime U_BnInspDate { get; set; }
        DateTime U_BnLInspDate { get; set; }
        DateTime U_BnNInspDate { get; set; }
        string U_BnNotes { get; set; }
        string U_SupNumber { get; set; }
        string U_Remarks { get; set; }
        DateTime U_BestBefDate { get; set; }
        string U_Origin { get; set; }
        string U_Location { get; set; }
        /// <summary>
        /// Holds the required line's U_LineNum (its LineId), not the line's position in the
        /// collection.
        /// </summary>
        int U_ReqItmLn { get; set; }
    }

    /// <summary>Relations lines (table DORBEFEN_PRE3); as a collection, the current line.</summary>
    public interface IPickReceiptRelations : IUDOChildBean, IEnumerable<IPickReceiptRelations>
    {
    }

    /// <summary>BinAllocations lines (table DORBEFEN_PRE4); as a collection, the current line.</summary>
    public partial interface IPickReceiptBinAllocations : IUDOChildBean, IEnumerable<IPickReceiptBinAllocations>
    {
        int U_BinAbsEntry { get; set; }
        double U_Quantity { get; set; }
        /// <summary>
        /// Holds the picked line's U_LineNum; an allocation whose picked line no longer exists is
        /// dropped when the allocations are brought back in step.
        /// </summary>
        int U_SnAndBnLine { get; set; }
    }
}
