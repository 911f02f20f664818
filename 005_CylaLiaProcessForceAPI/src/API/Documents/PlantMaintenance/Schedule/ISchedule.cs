/*
 * Declares the contract of a preventive maintenance schedule: header fields for what is serviced,
 * its time and meter settings, and the order template and material list to use, plus eleven
 * get-only child line collections. Each line interface extends IUDOChildBean and IEnumerable of
 * itself, so one object stands both for the current line and for the sequence of all lines. Lines
 * point at one another only through plain int fields: checklists at task lines, route tasks,
 * materials and tools at route template lines, and route checklists at route task lines.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.Schedule
{
    /// <summary>Preventive maintenance schedule (UDO DORBEFEN_PMSchedule, header DORBEFEN_OPMS).</summary>
    public partial interface ISchedule : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_PMType { get; set; }
        string U_PMClassCode { get; set; }
        string U_Supervisor { get; set; }
        /// <summary>
        /// As a non-nullable DateTime, U_DeactivatedDate can't hold null.
        /// </summary>
        DateTime U_DeactivatedDate { get; set; }
        string U_OutOfService { get; set; }
        /// <summary>
        /// U_TimeBased is a string while U_MeterBased is a YesNoType, so the two switches are
        /// assigned differently: the first with a raw value, the second with an enum member.
        /// </summary>
        string U_TimeBased { get; set; }
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_MeterBased { get; set; }
        string U_Extluding { get; set; }
        /// <summary>
        /// An interval is the pair of an int count and a separate string type, as in U_PerformEvery
        /// with U_PerformEveryType; U_FreqWarning with U_FreqWarningType follows the same pattern.
        /// </summary>
        int U_PerformEvery { get; set; }
        string U_PerformEveryType { get; set; }
        int U_FreqWarning { get; set; }
        string U_FreqWarningType { get; set; }
        /// <summary>
        /// Meter values are doubles, so fractional amounts can be stored; U_MeterUnit names their
        /// unit as a string.
        /// </summary>
        double U_StartingValue { get; set; }
        double U_MeterInterval { get; set; }
        double U_MeterWarning { get; set; }
        string U_MeterUnit { get; set; }
        string U_PMScope { get; set; }
        string U_MIClassCode { get; set; }
        string U_MICategoryCode { get; set; }
        string U_MICode { get; set; }
        string U_MIName { get; set; }
        string U_MeterType { get; set; }
        string U_MOTemplate { get; set; }
        string U_MOClassCode { get; set; }
        string U_MOCategoryCode { get; set; }
        string U_MaterialListCode { get; set; }
        string U_MaterialListName { get; set; }
        string U_MaterialListClass { get; set; }
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_ManualTrigger { get; set; }
        string U_Remarks { get; set; }
        /// <summary>
        /// All eleven collections are get-only, so a caller works with the lines the schedule hands
        /// out and can't swap in a collection of its own.
        /// </summary>
        IScheduleServicedMIs ServicedMIs { get; }
        IScheduleTasks Tasks { get; }
        IScheduleChecklists Checklists { get; }
        IScheduleRouteTemplates RouteTemplates { get; }
        IScheduleRouteTasks RouteTasks { get; }
        IScheduleRouteChecklists RouteChecklists { get; }
        IScheduleRouteMaterials RouteMaterials { get; }
        IScheduleRouteTools RouteTools { get; }
        IScheduleMaterials Materials { get; }
        IScheduleTools Tools { get; }
        IScheduleAttachments Attachments { get; }
    }

    /// <summary>ServicedMIs lines (table DORBEFEN_PMS1); as a collection, the current line.</summary>
    public partial interface IScheduleServicedMIs : IUDOChildBean, IEnumerable<IScheduleServicedMIs>
    {
        /// <summary>
        /// ServicedMIs lines repeat many header settings (time and meter fields, order template,
        /// out of service), so each serviced item holds its own copy of those values next to the
        /// header's.
        /// </summary>
        string U_LineCode { get; set; }
        string U_PMType { get; set; }
        string U_MICode { get; set; }
        string U_Description { get; set; }
        string U_MIClassCode { get; set; }
        string U_MICategoryCode { get; set; }
        string U_EMType { get; set; }
        string U_MeterUnit { get; set; }
        string U_MOTemplate { get; set; }
        string U_MOClassCode { get; set; }
        string U_MOCategoryCode { get; set; }
        string U_MOType { get; set; }
        /// <summary>
        /// U_MOStatus uses the shared MaintenanceOrderStatus enum, while U_MOPriority is a plain
        /// string code.
        /// </summary>
        CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.MaintenanceOrderStatus U_MOStatus { get; set; }
        string U_MOPriority { get; set; }
        /// <summary>
        /// Durations are TimeSpans, so hours per day is given as a length of time, for example
        /// TimeSpan.FromHours(8), not as a number.
        /// </summary>
        TimeSpan U_MODuration { get; set; }
        TimeSpan U_HoursPerDay { get; set; }
        string U_TimeBased { get; set; }
        /// <summary>
        /// Date and time sit in separate DateTime fields, so one moment is split over two values,
        /// each of which still carries both a date and a time part.
        /// </summary>
        DateTime U_RequiredDate { get; set; }
        DateTime U_RequiredTime { get; set; }
        DateTime U_StartingDate { get; set; }
        DateTime U_StartingTime { get; set; }
        int U_PerformEvery { get; set; }
        string U_PerformEveryType { get; set; }
        int U_FreqWarning { get; set; }
        string U_FreqWarningType { get; set; }
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_MeterBased { get; set; }
        string U_Extluding { get; set; }
        double U_StartingValue { get; set; }
        double U_RequiredMeterValue { get; set; }
        double U_CurrentTriggerValue { get; set; }
        /// <summary>
        /// U_MeterReading and U_LastServiceEndMeterReading are ints, unlike the double meter values
        /// around them, so they hold whole numbers only.
        /// </summary>
        int U_MeterReading { get; set; }
        int U_LastServiceEndMeterReading { get; set; }
        double U_MeterInterval { get; set; }
        double U_MeterWarning { get; set; }
        string U_AssignedTo { get; set; }
        int U_LastMODocEntry { get; set; }
        DateTime U_DeactivatedDate { get; set; }
        string U_OutOfService { get; set; }
    }

    /// <summary>Tasks lines (table DORBEFEN_PMS2); as a collection, the current line.</summary>
    public interface IScheduleTasks : IUDOChildBean, IEnumerable<IScheduleTasks>
    {
        /// <summary>The line's number in its table (LineId), read only.</summary>
        int U_LineNum { get; }
        /// <summary>
        /// Task lines expose a read-only U_LineNum, which the settable U_TaskLineNum of checklist
        /// lines matches against.
        /// </summary>
        string U_TaskCode { get; set; }
        string U_TaskName { get; set; }
        string U_Trade { get; set; }
        /// <summary>
        /// U_EstimatedDuration is a TimeSpan and U_PeopleRequired a separate int count.
        /// </summary>
        TimeSpan U_EstimatedDuration { get; set; }
        int U_PeopleRequired { get; set; }
    }

    /// <summary>Checklists lines (table DORBEFEN_PMS3); as a collection, the current line.</summary>
    public interface IScheduleChecklists : IUDOChildBean, IEnumerable<IScheduleChecklists>
    {
        /// <summary>
        /// U_TaskLineNum is set by the caller, unlike a task line's read-only U_LineNum, so a
        /// checklist line's tie to its task line must be kept in step by hand.
        /// </summary>
        int U_TaskLineNum { get; set; }
        int U_Sequence { get; set; }
        string U_CheckCode { get; set; }
        string U_CheckScope { get; set; }
        /// <summary>
        /// U_Type is the shared CheckpointType enum, while U_RequiredEntry and U_Done are YesNoType
        /// flags.
        /// </summary>
        CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.CheckpointType U_Type { get; set; }
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_RequiredEntry { get; set; }
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_Done { get; set; }
        string U_MeterType { get; set; }
        string U_Findings { get; set; }
        string U_MICode { get; set; }
        /// <summary>
        /// A follow-up is the U_FollowUp flag together with its memo text and a FollowUpSource
        /// value.
        /// </summary>
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_FollowUp { get; set; }
        string U_MemoFollowUp { get; set; }
        CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.FollowUpSource U_SourceFollowUp { get; set; }
        string U_Remarks { get; set; }
    }

    /// <summary>RouteTemplates lines (table DORBEFEN_PMS4); as a collection, the current line.</summary>
    public interface IScheduleRouteTemplates : IUDOChildBean, IEnumerable<IScheduleRouteTemplates>
    {
        /// <summary>The line's number in its table (LineId), read only.</summary>
        int U_LineNum { get; }
        /// <summary>
        /// U_Sequence is an int the caller sets, separate from the read-only U_LineNum.
        /// </summary>
        int U_Sequence { get; set; }
        string U_TemplateCode { get; set; }
        string U_JobScope { get; set; }
        string U_MICode { get; set; }
        string U_Description { get; set; }
        string U_MIExclude { get; set; }
        /// <summary>
        /// U_Dependent and U_HasAdvRelation are YesNoType flags, while the relation's kind in
        /// U_AdvRelationType is a plain string.
        /// </summary>
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_Dependent { get; set; }
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_HasAdvRelation { get; set; }
        string U_AdvRelationType { get; set; }
        TimeSpan U_Duration { get; set; }
        TimeSpan U_HoursPerDay { get; set; }
        string U_MOPriority { get; set; }
        string U_ParentMO { get; set; }
    }

    /// <summary>RouteTasks lines (table DORBEFEN_PMS5); as a collection, the current line.</summary>
    public interface IScheduleRouteTasks : IUDOChildBean, IEnumerable<IScheduleRouteTasks>
    {
        /// <summary>The line's number in its table (LineId), read only.</summary>
        int U_LineNum { get; }
        /// <summary>
        /// U_TemplateLineNo is the settable int that ties a route task line to a route template
        /// line's read-only U_LineNum.
        /// </summary>
        int U_TemplateLineNo { get; set; }
        string U_TaskCode { get; set; }
        string U_TaskName { get; set; }
        string U_Trade { get; set; }
        TimeSpan U_EstimatedDuration { get; set; }
        int U_PeopleRequired { get; set; }
    }

    /// <summary>RouteChecklists lines (table DORBEFEN_PMS6); as a collection, the current line.</summary>
    public interface IScheduleRouteChecklists : IUDOChildBean, IEnumerable<IScheduleRouteChecklists>
    {
        /// <summary>
        /// U_RouteTaskLineNum ties a route checklist line to a route task line's read-only
        /// U_LineNum.
        /// </summary>
        int U_RouteTaskLineNum { get; set; }
        string U_CheckCode { get; set; }
        string U_CheckScope { get; set; }
        /// <summary>
        /// Apart from the link field and the missing U_Sequence, these fields match
        /// IScheduleChecklists one for one, so copying between the two maps the link field and
        /// drops the sequence.
        /// </summary>
        CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.CheckpointType U_Type { get; set; }
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_RequiredEntry { get; set; }
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_Done { get; set; }
        string U_MeterType { get; set; }
        string U_Findings { get; set; }
        string U_MICode { get; set; }
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_FollowUp { get; set; }
        string U_MemoFollowUp { get; set; }
        CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.FollowUpSource U_SourceFollowUp { get; set; }
        string U_Remarks { get; set; }
    }

    /// <summary>RouteMaterials lines (table DORBEFEN_PMS7); as a collection, the current line.</summary>
    public interface IScheduleRouteMaterials : IUDOChildBean, IEnumerable<IScheduleRouteMaterials>
    {
        /// <summary>
        /// Route material lines hold every Materials field plus U_TemplateLineNo and the material
        /// list's code, description and class.
        /// </summary>
        int U_TemplateLineNo { get; set; }
        string U_MaterialListCode { get; set; }
        string U_MaterialListDesc { get; set; }
        string U_MaterialListClass { get; set; }
        string U_ItemCode { get; set; }
        string U_RevisionCode { get; set; }
        string U_ItemName { get; set; }
        double U_Quantity { get; set; }
        string U_UoM { get; set; }
        string U_WhsCode { get; set; }
        string U_IssueType { get; set; }
    }

    /// <summary>RouteTools lines (table DORBEFEN_PMS8); as a collection, the current line.</summary>
    public interface IScheduleRouteTools : IUDOChildBean, IEnumerable<IScheduleRouteTools>
    {
        /// <summary>
        /// Route tool lines hold every Tools field plus U_TemplateLineNo.
        /// </summary>
        int U_TemplateLineNo { get; set; }
        string U_ItemCode { get; set; }
        string U_ItemName { get; set; }
        string U_MICode { get; set; }
        string U_MIName { get; set; }
        string U_SerialNo { get; set; }
        string U_Description { get; set; }
        double U_Hours { get; set; }
        double U_Quantity { get; set; }
        double U_TotalHours { get; set; }
        string U_MO { get; set; }
    }

    /// <summary>Materials lines (table DORBEFEN_PMS9); as a collection, the current line.</summary>
    public interface IScheduleMaterials : IUDOChildBean, IEnumerable<IScheduleMaterials>
    {
        /// <summary>
        /// Material lines carry no template line number, unlike route materials, so nothing here
        /// ties them to a route template line.
        /// </summary>
        string U_ItemCode { get; set; }
        string U_RevisionCode { get; set; }
        string U_ItemName { get; set; }
        double U_Quantity { get; set; }
        string U_UoM { get; set; }
        string U_WhsCode { get; set; }
        string U_IssueType { get; set; }
    }

    /// <summary>Tools lines (table DORBEFEN_PMS10); as a collection, the current line.</summary>
    public interface IScheduleTools : IUDOChildBean, IEnumerable<IScheduleTools>
    {
        string U_ItemCode { get; set; }
        string U_ItemName { get; set; }
        string U_MICode { get; set; }
        string U_MIName { get; set; }
        string U_SerialNo { get; set; }
        string U_Description { get; set; }
        double U_Hours { get; set; }
        double U_Quantity { get; set; }
        double U_TotalHours { get; set; }
        string U_MO { get; set; }
    }

    /// <summary>Attachments lines (table DORBEFEN_PMS11); as a collection, the current line.</summary>
    public interface IScheduleAttachments : IUDOChildBean, IEnumerable<IScheduleAttachments>
    {
        /// <summary>
        /// The path and file name are separate strings, and U_AttDate is a non-nullable DateTime.
        /// </summary>
        string U_Path { get; set; }
        string U_FileName { get; set; }
        DateTime U_AttDate { get; set; }
    }
}
