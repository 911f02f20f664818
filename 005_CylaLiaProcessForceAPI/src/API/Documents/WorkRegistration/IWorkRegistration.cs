using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.WorkRegistration
{
    /// <summary>Work registration (UDO DORBEFEN_WorkReg, header DORBEFEN_OWRG): work done on manufacturing order operations by employees.</summary>
    public interface IWorkRegistration : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_RefNo { get; set; }
        double U_WorkResult { get; set; }
        string U_Remarks { get; set; }
        IWorkRegistrationManufacturingOrders ManufacturingOrders { get; }
        IWorkRegistrationEmployees Employees { get; }
    }

    /// <summary>The manufacturing order operations worked on (table DORBEFEN_WRG1); as a collection, the current line.</summary>
    public partial interface IWorkRegistrationManufacturingOrders : IUDOChildBean, IEnumerable<IWorkRegistrationManufacturingOrders>
    {
        int U_DocEntry { get; set; }
        string U_RtgCode { get; set; }
        int U_RtgOprCode { get; set; }
        string U_WorkRegCode { get; set; }
    }

    /// <summary>The employees' working times (table DORBEFEN_WRG2); as a collection, the current line.</summary>
    public partial interface IWorkRegistrationEmployees : IUDOChildBean, IEnumerable<IWorkRegistrationEmployees>
    {
        int U_EmpId { get; set; }
        DateTime U_StartDate { get; set; }
        DateTime U_StartTime { get; set; }
        DateTime U_EndDate { get; set; }
        DateTime U_EndTime { get; set; }
        int U_QualityTime { get; set; }
    }
}
