using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Documents.Inventory.Substitute
{
    /// <summary>Substitute items (UDO DORBEFEN_Substitute, header DORBEFEN_OSIT).</summary>
    public interface ISubstitute : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_Remarks { get; set; }
        ISubstituteRevision Revisions { get; }
        ISubstituteBomConfiguration BomConfigurations { get; }
    }

    /// <summary>Revisions lines (table DORBEFEN_SIT1); as a collection, the current line.</summary>
    public partial interface ISubstituteRevision : IUDOChildBean, IEnumerable<ISubstituteRevision>
    {
        /// <summary>The line's number in the document (its LineId).</summary>
        int U_LineNum { get; }
        string U_Revision { get; set; }
        string U_SItemCode { get; set; }
        string U_SRevision { get; set; }
        YesNoType U_IsDefault { get; set; }
        DateTime U_ValidFrom { get; set; }
        DateTime U_ValidTo { get; set; }
        double U_Ratio { get; set; }
        string U_Remarks { get; set; }
    }

    /// <summary>BomConfigurations lines (table DORBEFEN_SIT2); as a collection, the current line.</summary>
    public interface ISubstituteBomConfiguration : IUDOChildBean, IEnumerable<ISubstituteBomConfiguration>
    {
        string U_ParentLineNo { get; set; }
        string U_ParentRevCode { get; set; }
        string U_BomCode { get; set; }
        string U_BomRevCode { get; set; }
        YesNoType U_DisableSubs { get; set; }
        DateTime U_ValidFrom { get; set; }
        DateTime U_ValidTo { get; set; }
        double U_Ratio { get; set; }
        string U_BomRemarks { get; set; }
        string U_Remarks { get; set; }
    }
}
