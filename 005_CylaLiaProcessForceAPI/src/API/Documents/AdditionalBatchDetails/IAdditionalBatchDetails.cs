/*
 * Declares the contract callers use for additional batch details: the header's fields, the
 * UDFItems accessor, and the property and attachment line collections, each of which can also be
 * enumerated over its lines.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails
{
    /// <summary>Additional batch details (UDO DORBEFEN_AdtBtch, header DORBEFEN_OABT).</summary>
    public interface IAdditionalBatchDetails : IUDOBean, UIUDOBean
    {
        UDFItems UDFItems { get; }
        string Code { get; set; }
        string Name { get; set; }
        string U_ItemCode { get; set; }
        /// <summary>
        /// U_SysNumber and U_BaseEntry are integers and U_BestBefDate is a DateTime; every other
        /// header field here is text.
        /// </summary>
        int U_SysNumber { get; set; }
        string U_SupNumber { get; set; }
        int U_BaseEntry { get; set; }
        string U_BaseType { get; set; }
        string U_DistNumber { get; set; }
        string U_Revision { get; set; }
        string U_RevisionDesc { get; set; }
        string U_Status { get; set; }
        string U_Notes { get; set; }
        string U_LotNumber { get; set; }
        string U_Remarks { get; set; }
        DateTime U_BestBefDate { get; set; }
        string U_Origin { get; set; }
        IAdditionalBatchDetailsProperties Properties { get; }
        IAdditionalBatchDetailsAttachments Attachments { get; }
    }

    /// <summary>The batch's property lines; as a collection, the current line.</summary>
    public interface IAdditionalBatchDetailsProperties : IUDOChildBean, IEnumerable<IAdditionalBatchDetailsProperties>
    {
        /// <summary>
        /// Only the three stored line fields belong to this contract; the DS_ display values of the
        /// implementing class cannot be reached through it.
        /// </summary>
        string U_PrpCode { get; set; }
        string U_WordCode { get; set; }
        string U_ActualWordValue { get; set; }
    }

    /// <summary>The batch's attachment lines; as a collection, the current line.</summary>
    public interface IAdditionalBatchDetailsAttachments : IUDOChildBean, IEnumerable<IAdditionalBatchDetailsAttachments>
    {
        string U_FullPath { get; set; }
        string U_BPCode { get; set; }
        string U_BPName { get; set; }
    }
}
