/*
 * Declares the inspection reading's header fields. InspectionReading implements them, keys the
 * record on DocEntry, and derives U_Critical and U_TemplateMainOrder from U_Value and the aspect
 * point limits of the maintainable item.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading
{
    /// <summary>Inspection reading (UDO DORBEFEN_InspRead, header DORBEFEN_OIRD).</summary>
    public interface IInspectionReading : IUDOBean, UIUDOBean
    {
        int DocEntry { get; set; }
        int DocNum { get; set; }
        int Series { get; set; }
        string U_MICode { get; set; }
        double U_Value { get; set; }
        /// <summary>
        /// A U_Value of 0 is evaluated only when this is Yes; otherwise
        /// SetTemplateMaintenanceOrderProperties sets U_Critical to NO and clears the template
        /// without querying.
        /// </summary>
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_ConfirmZero { get; set; }
        string U_MaintenanceOrder { get; set; }
        string U_MESIPCode { get; set; }
        int U_MaintenanceOrderCheckpointLineNum { get; set; }
        string U_FollowUpMaintenanceOrder { get; set; }
        DateTime U_Date { get; set; }
        int U_Time { get; set; }
        string U_AspectPointId { get; set; }
        string U_UoM { get; set; }
        /// <summary>
        /// Closed makes UISetFormControls disable the form's editable items; CloseCheckPoint sets
        /// it together with U_Done.
        /// </summary>
        CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.InspectionReadingStatus U_Status { get; set; }
        string U_CheckCode { get; set; }
        string U_CheckScope { get; set; }
        CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.CheckpointType U_CheckpointType { get; set; }
        string U_FindCode { get; set; }
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_RequiredEntry { get; set; }
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_Done { get; set; }
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_FollowUp { get; set; }
        CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.FollowUpSource U_SourceFollowUp { get; set; }
        /// <summary>
        /// Either NO or the first level crossed, in the order MX, MS, MP below the minimums, then
        /// XX, XS, XP above the maximums; a limit of 0 is skipped.
        /// </summary>
        string U_Critical { get; set; }
        string U_TemplateMainOrder { get; set; }
        CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.MaintenanceOrderStatus U_MainOrderStatus { get; set; }
        string U_MainOrderPriority { get; set; }
        string U_Memo { get; set; }
        string U_Remarks { get; set; }
    }
}
