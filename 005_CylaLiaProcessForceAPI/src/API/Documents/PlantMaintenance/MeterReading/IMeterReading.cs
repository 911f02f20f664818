/*
 * Declares the meter reading's contract: header fields on IMeterReading, and inherited-item lines
 * on IMeterReadingInheritences, reached through the read-only Inheritences property. Enumerated
 * fields use the plant maintenance and common enumerator types. U_MainOrderStatus is typed object,
 * so it accepts either the enumerator or its raw table value. The lines interface, being an
 * IEnumerable of itself, is both the collection and its current line.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading
{
    /// <summary>Meter reading (UDO DORBEFEN_MeterRead, header DORBEFEN_OMRD).</summary>
    public interface IMeterReading : IUDOBean, UIUDOBean
    {
        /// <summary>
        /// DocEntry is the key that the implementation declares through KeyName. It also decides
        /// which readings count as earlier ones when a saved reading is calculated.
        /// </summary>
        int DocEntry { get; set; }
        int DocNum { get; set; }
        int Series { get; set; }
        string U_MICode { get; set; }
        CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading.EntryType U_EntryType { get; set; }
        string U_MaintenanceOrder { get; set; }
        string U_LastReadingDocument { get; set; }
        int U_MaintenanceOrderCheckpointLineNum { get; set; }
        string U_FollowUpMaintenanceOrder { get; set; }
        DateTime U_Date { get; set; }
        /// <summary>
        /// Time is an int kept apart from the DateTime U_Date. The previous-reading lookup orders
        /// readings by date, then time, then DocEntry.
        /// </summary>
        int U_Time { get; set; }
        string U_PhysicalMICode { get; set; }
        string U_Meter { get; set; }
        string U_MeterType { get; set; }
        string U_MeterUnit { get; set; }
        MeterReadingStatus U_Status { get; set; }
        string U_CheckCode { get; set; }
        string U_CheckScope { get; set; }
        CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.CheckpointType U_CheckpointType { get; set; }
        string U_FindCode { get; set; }
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_RequiredEntry { get; set; }
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_Done { get; set; }
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_FollowUp { get; set; }
        CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.FollowUpSource U_SourceFollowUp { get; set; }
        string U_TemplateMainOrder { get; set; }
        /// <summary>The order status; set as the enumerator or as its table value (a checkpoint's text).</summary>
        object U_MainOrderStatus { get; set; }
        string U_MainOrderPriority { get; set; }
        string U_Memo { get; set; }
        CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading.CreatedFromType U_CreatedFromType { get; set; }
        double U_MaxValue { get; set; }
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_IsCorrection { get; set; }
        string U_Remarks { get; set; }
        /// <summary>
        /// The calculation fills these lines, one for each maintainable item below the reading's
        /// item that inherits this meter type.
        /// </summary>
        IMeterReadingInheritences Inheritences { get; }
    }

    /// <summary>Inheritences lines (table DORBEFEN_MRD1); as a collection, the current line.</summary>
    public interface IMeterReadingInheritences : IUDOChildBean, IEnumerable<IMeterReadingInheritences>
    {
        string U_MICode { get; set; }
        string U_MeterType { get; set; }
        string U_MeterUnit { get; set; }
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_Inherited { get; set; }
    }
}
