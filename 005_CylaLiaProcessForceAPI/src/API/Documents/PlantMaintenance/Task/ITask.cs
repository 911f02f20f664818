/*
 * Declares the contract of a maintenance task as a bean with header fields and two child line
 * collections, checklists and attachments. Each collection interface is also enumerable over
 * itself, so one object stands both for the set of lines and for whichever line is current. The
 * checklist interface is partial, so more members can be declared in other parts.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.Task
{
    /// <summary>Maintenance task (UDO DORBEFEN_Task, header DORBEFEN_OTSK).</summary>
    public interface ITask : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_Description { get; set; }
        string U_Class { get; set; }
        string U_Trade { get; set; }
        /// <summary>
        /// Exposed as a TimeSpan rather than as a raw field value.
        /// </summary>
        TimeSpan U_EstimatedDuration { get; set; }
        int U_PeopleRequired { get; set; }
        string U_OutOfService { get; set; }
        string U_Language { get; set; }
        string U_PrintWithDocument { get; set; }
        string U_Instructions { get; set; }
        string U_Remarks { get; set; }
        /// <summary>
        /// Get-only, because the collection object comes from the bean; callers move through lines
        /// on it and do not replace it.
        /// </summary>
        IChecklist Checklists { get; }
        ITaskAttachments Attachments { get; }
    }

    /// <summary>Checklists lines (table DORBEFEN_TSK1); as a collection, the current line.</summary>
    public partial interface IChecklist : IUDOChildBean, IEnumerable<IChecklist>
    {
        int U_Sequence { get; set; }
        string U_CheckCode { get; set; }
        string U_CheckScope { get; set; }
        CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.CheckpointType U_Type { get; set; }
        /// <summary>
        /// Yes/no flags on a line use YesNoType, not strings.
        /// </summary>
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_RequiredEntry { get; set; }
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_Done { get; set; }
        string U_MeterType { get; set; }
        string U_Findings { get; set; }
        string U_MICode { get; set; }
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_FollowUp { get; set; }
        string U_MemoFollowUp { get; set; }
        /// <summary>
        /// Records where a follow-up comes from, using the shared plant maintenance FollowUpSource
        /// enum.
        /// </summary>
        CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.FollowUpSource U_SourceFollowUp { get; set; }
        string U_Remarks { get; set; }
        string U_Aspect { get; set; }
        string U_AspectDescription { get; set; }
        string U_PointType { get; set; }
        string U_PointTypeDescription { get; set; }
        string U_TemplateMainOrder { get; set; }
        CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.MaintenanceOrderStatus U_MainOrderStatus { get; set; }
        string U_MainOrderPriority { get; set; }
        string U_UpdatedBy { get; set; }
        /// <summary>
        /// Together with U_UpdatedBy, this records who last changed the line and when.
        /// </summary>
        DateTime U_UpdateDate { get; set; }
    }

    /// <summary>Attachments lines (table DORBEFEN_TSK4); as a collection, the current line.</summary>
    public interface ITaskAttachments : IUDOChildBean, IEnumerable<ITaskAttachments>
    {
        /// <summary>
        /// A full path stored beside separate path and file name parts.
        /// </summary>
        string U_FullPath { get; set; }
        string U_Path { get; set; }
        string U_FileName { get; set; }
        DateTime U_AttDate { get; set; }
    }
}
