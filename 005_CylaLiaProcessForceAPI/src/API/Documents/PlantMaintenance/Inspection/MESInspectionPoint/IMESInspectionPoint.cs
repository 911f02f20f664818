using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.Inspection.MESInspectionPoint
{
    /// <summary>MES inspection point (UDO DORBEFEN_MESInspPoint, header DORBEFEN_OMIP).</summary>
    public interface IMESInspectionPoint : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string U_Description { get; set; }
        string U_Class { get; set; }
        string U_Category { get; set; }
        string U_DataType { get; set; }
        string U_DirectionType { get; set; }
        string U_Server { get; set; }
        string U_Database { get; set; }
        string U_Table { get; set; }
        /// <summary>The maintainable item whose inspection points hold this point (form source MICodeDS).</summary>
        string DS_MICode { get; set; }
        /// <summary>Looks up DS_MICode.</summary>
        void GetAssignedMI();
        bool CanDelete();
    }
}
