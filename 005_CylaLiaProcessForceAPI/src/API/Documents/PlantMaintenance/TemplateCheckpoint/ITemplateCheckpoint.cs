/*
 * Declares the header fields of the template checkpoint bean. The Findings lines and the DS_ form
 * values are added by other partial declarations of the same interface.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.TemplateCheckpoint
{
    /// <summary>Template checkpoint (UDO DORBEFEN_TempCheck, header DORBEFEN_OTCH).</summary>
    public partial interface ITemplateCheckpoint : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_CheckScope { get; set; }
        /// <summary>
        /// The checkpoint type uses the shared plant maintenance CheckpointType enum, as the task
        /// checklist lines do.
        /// </summary>
        CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.CheckpointType U_Type { get; set; }
        string U_MIClass { get; set; }
        string U_MICategory { get; set; }
        string U_MICode { get; set; }
        string U_MIName { get; set; }
        /// <summary>
        /// The meter type code from which DS_EntryType and DS_MeterUnit are looked up.
        /// </summary>
        string U_MeterType { get; set; }
        string U_Aspect { get; set; }
        string U_AspectDescription { get; set; }
        string U_PointType { get; set; }
        string U_PointTypeDescription { get; set; }
        string U_UoM { get; set; }
        /// <summary>
        /// Yes/no settings are typed as YesNoType.
        /// </summary>
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_RequiredEntry { get; set; }
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_Done { get; set; }
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_FollowUp { get; set; }
        CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.FollowUpSource U_SourceFollowUp { get; set; }
        string U_TemplateMainOrder { get; set; }
        /// <summary>
        /// Status of the maintenance order built from U_TemplateMainOrder, typed as
        /// MaintenanceOrderStatus.
        /// </summary>
        CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.MaintenanceOrderStatus U_MainOrderStatus { get; set; }
        string U_MainOrderPriority { get; set; }
        string U_Memo { get; set; }
        string U_Remarks { get; set; }
    }
}
