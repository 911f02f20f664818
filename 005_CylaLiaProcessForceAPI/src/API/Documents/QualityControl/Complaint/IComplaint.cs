using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.Complaint
{
    /// <summary>
    /// Quality control complaint (UDO DORBEFEN_Complaint, document table DORBEFEN_OCPL). The DS_ values
    /// are what the screen shows beside the complaint's own fields; they are not stored.
    /// </summary>
    public partial interface IComplaint : IUDOBean, UIUDOBean
    {
        int DocEntry { get; set; }
        int DocNum { get; set; }
        int Series { get; set; }
        int U_ComplaintNo { get; set; }
        string U_ComplaintType { get; set; }
        string U_BpCode { get; set; }
        int U_BpContactCode { get; set; }
        string U_WhsCode { get; set; }
        string U_PrjCode { get; set; }
        string U_Status { get; set; }
        DateTime? U_Created { get; set; }
        DateTime? U_Started { get; set; }
        DateTime? U_OnHold { get; set; }
        DateTime? U_Closed { get; set; }
        string U_ItemCode { get; set; }
        string U_RevCode { get; set; }
        string U_TransType { get; set; }
        string U_DocNo { get; set; }
        string U_TransRemarks { get; set; }
        double U_Quantity { get; set; }
        DateTime? U_Request { get; set; }
        DateTime? U_Delivery { get; set; }
        DateTime? U_Received { get; set; }
        DateTime? U_Inspection { get; set; }
        string U_ActionWhsCode { get; set; }
        string U_QualityTest { get; set; }
        string U_QcTest { get; set; }
        string U_ProdRecall { get; set; }
        string U_ActionRemarks { get; set; }
        string U_Notes { get; set; }
        int U_Originator { get; set; }
        int U_Owner { get; set; }
        string U_OwnerNam { get; set; }
        string U_OriginNam { get; set; }
        string U_ConPerNam { get; set; }
        string U_Header { get; set; }
        string U_Footer { get; set; }
        string DS_OwnerFirstName { get; set; }
        string DS_OwnerLastName { get; set; }
        string DS_OriginatorFirstName { get; set; }
        string DS_OriginatorLastName { get; set; }
        IComplaintReasons Reasons { get; }
        IComplaintBatches Batches { get; }
        IComplaintSerialNumbers SerialNumbers { get; }
        IComplaintAttachments Attachments { get; }

        /// <summary>Sets Series to the object's default numbering series.</summary>
        void SetDefaultSeries();

        /// <summary>The complaint number a new complaint gets: one above the highest stored.</summary>
        int GetNextComplaintNo();
    }

    /// <summary>The complaint's reasons (table DORBEFEN_CPL1); as a collection, the current line.</summary>
    public interface IComplaintReasons : IUDOChildBean, IEnumerable<IComplaintReasons>
    {
        int LineId { get; set; }
        int U_ComplaintNo { get; set; }
        string U_RsnCode { get; set; }
        string DS_RsnName { get; set; }
        string DS_ReasonTableCode { get; set; }
    }

    /// <summary>The complaint's batches (table DORBEFEN_CPL2); as a collection, the current line.</summary>
    public interface IComplaintBatches : IUDOChildBean, IEnumerable<IComplaintBatches>
    {
        int LineId { get; set; }
        int U_ComplaintNo { get; set; }
        string U_Batch { get; set; }
    }

    /// <summary>The complaint's serial numbers (table DORBEFEN_CPL3); as a collection, the current line.</summary>
    public interface IComplaintSerialNumbers : IUDOChildBean, IEnumerable<IComplaintSerialNumbers>
    {
        int LineId { get; set; }
        int U_ComplaintNo { get; set; }
        int U_SysNumber { get; set; }
        string DS_ManufacturerSerialNumber { get; set; }
        string DS_InternalSerialNumber { get; set; }
        string DS_BatchNumber { get; set; }
    }

    /// <summary>The complaint's attachments (table DORBEFEN_CPL4); as a collection, the current line.</summary>
    public interface IComplaintAttachments : IUDOChildBean, IEnumerable<IComplaintAttachments>
    {
        int LineId { get; set; }
        string U_FullPath { get; set; }
        string U_Path { get; set; }
        string U_FileName { get; set; }
        DateTime? U_AttDate { get; set; }
    }
}

namespace CylaLia.ProcessForce.API.Documents.QualityControl.Complaint
{
    public partial interface IComplaint
    {
        // Shown beside the complaint's own fields (the screen's item handler sets them): the
        // business partner's and contact person's names, the item's name, the originator's and
        // owner's employee IDs and the chosen goods receipt's document number.
        string DS_BpName { get; set; }
        string DS_BpContactName { get; set; }
        string DS_ItemName { get; set; }
        string DS_OriginatorId { get; set; }
        string DS_OwnerId { get; set; }
        string DS_DocNum { get; set; }
    }
}
