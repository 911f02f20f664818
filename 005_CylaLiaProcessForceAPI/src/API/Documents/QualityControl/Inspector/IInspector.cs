using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.Inspector
{
    /// <summary>Inspector (UDO DORBEFEN_Inspector, header DORBEFEN_OINS).</summary>
    public interface IInspector : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_InsCode { get; set; }
        string U_EmployeeId { get; set; }
        string U_InsGrpCode { get; set; }
        string U_WhsCode { get; set; }
        string DS_InspectorGroupTableCode { get; set; }
        string DS_InspectorGroupName { get; set; }
        string DS_InspectorGroupRemarks { get; set; }
        string DS_EmployeeFirstName { get; set; }
        string DS_EmployeeSecondName { get; set; }
        string DS_EmployeeLastName { get; set; }
        string DS_WarehouseName { get; set; }
    }
}
