/*
 * Declares the string fields of a complaint group, matching ComplaintGroup's properties one for
 * one; callers reach a group through this and the two bean interfaces it extends.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.ComplaintGroup
{
    /// <summary>Complaint group (UDO DORBEFEN_ComplaintGrp, header DORBEFEN_OCGR).</summary>
    public interface IComplaintGroup : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_GrpCode { get; set; }
        string U_Customer { get; set; }
        string U_Supplier { get; set; }
        string U_Internal { get; set; }
        string U_Remarks { get; set; }
    }
}
