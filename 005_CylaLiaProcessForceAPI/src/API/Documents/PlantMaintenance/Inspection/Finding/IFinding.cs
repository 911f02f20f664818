using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.Inspection.Finding
{
    /// <summary>
    /// Inspection finding (UDO DORBEFEN_InsFind, header DORBEFEN_OIFN: the table the inspection
    /// reading screen reads all findings from; the lines DORBEFEN_IFN1 are its classes table).
    /// </summary>
    public interface IFinding : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_Description { get; set; }
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_General { get; set; }
        IFindingClasses Classes { get; }
    }

    /// <summary>Classes lines (table DORBEFEN_IFN1): the item classes and categories a finding applies to.</summary>
    public interface IFindingClasses : IUDOChildBean, IEnumerable<IFindingClasses>
    {
        string U_ClassCode { get; set; }
        string U_CategoryCode { get; set; }
    }
}
