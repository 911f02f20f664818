using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate
{
    /// <summary>Quality control test protocol template (UDO DORBEFEN_TestTempl, table DORBEFEN_OTPT).</summary>
    public partial interface ITestProtocolTemplate : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_TemplateCode { get; set; }
        string U_TemplateName { get; set; }
        string U_GrpCode { get; set; }
        DateTime? U_ValidFromDate { get; set; }
        DateTime? U_ValidToDate { get; set; }
        string U_Remarks { get; set; }
        string DS_TestProtocolGroupName { get; set; }
        ITestProtocolTemplateProperties Properties { get; }
    }

    /// <summary>
    /// The template's test properties (table DORBEFEN_TPT1); as a collection, the current line. The
    /// DS_ values are what the screen shows beside a line (names and keys of the property and the
    /// reference it points at, the dates the line was made and changed); they are not stored.
    /// </summary>
    public interface ITestProtocolTemplateProperties : IUDOChildBean, IEnumerable<ITestProtocolTemplateProperties>
    {
        int LineId { get; set; }
        int U_Sequence { get; set; }
        string U_PrpCode { get; set; }
        string U_Expression { get; set; }
        double U_RangeValueFrom { get; set; }
        double U_RangeValueTo { get; set; }
        DateTime? U_ValidFromDate { get; set; }
        DateTime? U_ValidToDate { get; set; }
        string U_UnitOfMeasure { get; set; }
        string U_RefCode { get; set; }
        string DS_PropertyName { get; set; }
        string DS_PropertyTableCode { get; set; }
        string DS_ReferenceName { get; set; }
        string DS_ReferenceTableCode { get; set; }
        string DS_CreateDate { get; set; }
        string DS_UpdateDate { get; set; }
    }
}
