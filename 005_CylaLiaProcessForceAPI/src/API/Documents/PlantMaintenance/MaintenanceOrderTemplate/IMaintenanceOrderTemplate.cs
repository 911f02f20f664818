/*
 * Declares the typed contract of a maintenance order template: a header interface with scalar
 * fields and ten read-only child collections, plus one interface per child table. Each child
 * interface is both the collection and a view of its current line, so reading or setting a field
 * acts on whichever line the cursor is on, and enumerating it yields the same type. Values are
 * held as strings, ints, doubles, TimeSpans, dates and shared enumerations. The implementations
 * store durations through a separate converter rather than a plain typed read. The two partial
 * checklist interfaces gain DS_ values in the implementation file, and UpdateChecklistDataSources
 * fills them.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrderTemplate
{
    /// <summary>Maintenance order template (UDO DORBEFEN_MainOrdTmp, header DORBEFEN_OMOT).</summary>
    public interface IMaintenanceOrderTemplate : IUDOBean, UIUDOBean
    {
        /// <summary>
        /// Integer entry key of the header record, read and set through the same typed field
        /// storage as every other header value.
        /// </summary>
        int DocEntry { get; set; }
        string Code { get; set; }
        string Name { get; set; }
        string U_ProblemCode { get; set; }
        string U_MIClassCode { get; set; }
        string U_MICategoryCode { get; set; }
        string U_MICode { get; set; }
        string U_MIName { get; set; }
        string U_MIDefaultsMO { get; set; }
        string U_MIExclude { get; set; }
        string U_JobScope { get; set; }
        string U_MOClassCode { get; set; }
        string U_MOCategoryCode { get; set; }
        /// <summary>
        /// Yes/no flag held as the shared YesNoType enumeration rather than as text; route template
        /// lines carry their own U_Dependent flag of the same type.
        /// </summary>
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_MODependent { get; set; }
        string U_MOType { get; set; }
        /// <summary>
        /// The implementation converts this through Common.DurationField instead of a plain typed
        /// read, so the stored form need not be a TimeSpan; U_HoursPerDay below goes the same way.
        /// </summary>
        TimeSpan U_Duration { get; set; }
        TimeSpan U_HoursPerDay { get; set; }
        CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.MaintenanceOrderStatus U_MOStatus { get; set; }
        string U_MOPriority { get; set; }
        string U_MaterialListCode { get; set; }
        string U_MaterialListName { get; set; }
        string U_MaterialListClass { get; set; }
        string U_Remarks { get; set; }
        /// <summary>
        /// Getter only: each collection is created once with the template and the same instance
        /// comes back on every read, so callers work on its lines and share its current line but
        /// cannot replace it.
        /// </summary>
        IMaintenanceOrderTemplateTasks Tasks { get; }
        IMaintenanceOrderTemplateChecklists Checklists { get; }
        IMaintenanceOrderTemplateMaterials Materials { get; }
        IMaintenanceOrderTemplateTools Tools { get; }
        IMaintenanceOrderTemplateAttachments Attachments { get; }
        IMaintenanceOrderTemplateRouteTemplates RouteTemplates { get; }
        IMaintenanceOrderTemplateRouteTasks RouteTasks { get; }
        IMaintenanceOrderTemplateRouteChecklists RouteChecklists { get; }
        IMaintenanceOrderTemplateRouteMaterials RouteMaterials { get; }
        IMaintenanceOrderTemplateRouteTools RouteTools { get; }
    }

    /// <summary>Tasks lines (table DORBEFEN_MOT1); as a collection, the current line.</summary>
    public interface IMaintenanceOrderTemplateTasks : IUDOChildBean, IEnumerable<IMaintenanceOrderTemplateTasks>
    {
        /// <summary>The line's number in its table (LineId), read only.</summary>
        int U_LineNum { get; }
        /// <summary>
        /// Ordering value stored exactly as the caller sets it, separate from the read-only
        /// U_LineNum above.
        /// </summary>
        int U_Sequence { get; set; }
        /// <summary>
        /// Unlike the task code on route task lines, an empty task code here does not get the line
        /// deleted on validation.
        /// </summary>
        string U_TaskCode { get; set; }
        string U_TaskName { get; set; }
        string U_Trade { get; set; }
        TimeSpan U_EstimatedDuration { get; set; }
        int U_PeopleRequired { get; set; }
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_Done { get; set; }
    }

    /// <summary>Checklists lines (table DORBEFEN_MOT2); as a collection, the current line.</summary>
    public partial interface IMaintenanceOrderTemplateChecklists : IUDOChildBean, IEnumerable<IMaintenanceOrderTemplateChecklists>
    {
        /// <summary>The line's number in its table (LineId), read only.</summary>
        int U_LineNum { get; }
        /// <summary>
        /// Plain integer set by the caller; the template's validation does not compare it with any
        /// task line.
        /// </summary>
        int U_TaskLineNum { get; set; }
        int U_Sequence { get; set; }
        /// <summary>
        /// Key of the line: the template's Validate deletes a checklist line whose check code is
        /// null or empty.
        /// </summary>
        string U_CheckCode { get; set; }
        string U_CheckScope { get; set; }
        CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.CheckpointType U_Type { get; set; }
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_RequiredEntry { get; set; }
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_Done { get; set; }
        /// <summary>
        /// Together with U_MICode below, this is the input UpdateChecklistDataSources passes to
        /// GetEffectiveMeter to fill the DS_ values of this line.
        /// </summary>
        string U_MeterType { get; set; }
        string U_ReadingDocNo { get; set; }
        string U_Findings { get; set; }
        string U_MICode { get; set; }
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_FollowUp { get; set; }
        string U_MemoFollowUp { get; set; }
        CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.FollowUpSource U_SourceFollowUp { get; set; }
        string U_Remarks { get; set; }
        string U_AspectPointId { get; set; }
        string U_AspectPointDescription { get; set; }
        string U_MethodCode { get; set; }
        string U_Condition { get; set; }
        /// <summary>
        /// Numeric reading kept as a double; no range is enforced on it by the bean.
        /// </summary>
        double U_EMReading { get; set; }
        string U_MRStatus { get; set; }
        string U_InspectionDocNo { get; set; }
        double U_InspectionValue { get; set; }
        string U_InspStatus { get; set; }
        string U_TemplateMO { get; set; }
        CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.MaintenanceOrderStatus U_MainOrderStatus { get; set; }
        string U_MainOrderPriority { get; set; }
        string U_Aspect { get; set; }
        string U_AspectDescription { get; set; }
        string U_PointType { get; set; }
        string U_PointTypeDescription { get; set; }
        string U_MainOrderDocument { get; set; }
        string U_ConfidenceRating { get; set; }
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_Completed { get; set; }
    }

    /// <summary>Materials lines (table DORBEFEN_MOT3); as a collection, the current line.</summary>
    public interface IMaintenanceOrderTemplateMaterials : IUDOChildBean, IEnumerable<IMaintenanceOrderTemplateMaterials>
    {
        /// <summary>
        /// Materials lines expose no U_LineNum, and Validate does not filter them, so a line with
        /// an empty item code is kept and saved.
        /// </summary>
        string U_ItemCode { get; set; }
        string U_ItemName { get; set; }
        string U_RevisionCode { get; set; }
        string U_MICode { get; set; }
        string U_MIName { get; set; }
        string U_SerialNo { get; set; }
        string U_EquipmentCard { get; set; }
        double U_Quantity { get; set; }
        string U_UoM { get; set; }
        string U_WhsCode { get; set; }
        string U_IssueType { get; set; }
        double U_Hours { get; set; }
        double U_TotalHours { get; set; }
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_Safety { get; set; }
    }

    /// <summary>Tools lines (table DORBEFEN_MOT4); as a collection, the current line.</summary>
    public interface IMaintenanceOrderTemplateTools : IUDOChildBean, IEnumerable<IMaintenanceOrderTemplateTools>
    {
        /// <summary>
        /// Tools lines are likewise not filtered on validation; an empty item code stays.
        /// </summary>
        string U_ItemCode { get; set; }
        string U_ItemName { get; set; }
        string U_RevisionCode { get; set; }
        string U_MICode { get; set; }
        string U_MIName { get; set; }
        string U_SerialNo { get; set; }
        string U_EquipmentCard { get; set; }
        string U_Description { get; set; }
        double U_Quantity { get; set; }
        string U_UoM { get; set; }
        string U_WhsCode { get; set; }
        string U_IssueType { get; set; }
        double U_Hours { get; set; }
        double U_TotalHours { get; set; }
        string U_MO { get; set; }
        TimeSpan U_Duration { get; set; }
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_Safety { get; set; }
    }

    /// <summary>Attachments lines (table DORBEFEN_MOT5); as a collection, the current line.</summary>
    public interface IMaintenanceOrderTemplateAttachments : IUDOChildBean, IEnumerable<IMaintenanceOrderTemplateAttachments>
    {
        /// <summary>
        /// Attachment lines hold only a path, a file name and a date; they have no U_LineNum and
        /// are never dropped on validation.
        /// </summary>
        string U_Path { get; set; }
        string U_FileName { get; set; }
        DateTime U_AttDate { get; set; }
    }

    /// <summary>RouteTemplates lines (table DORBEFEN_MOT6); as a collection, the current line.</summary>
    public interface IMaintenanceOrderTemplateRouteTemplates : IUDOChildBean, IEnumerable<IMaintenanceOrderTemplateRouteTemplates>
    {
        /// <summary>The line's number in its table (LineId), read only.</summary>
        int U_LineNum { get; }
        /// <summary>
        /// Route template lines are not filtered on validation, so a line with an empty
        /// U_TemplateCode stays.
        /// </summary>
        int U_Sequence { get; set; }
        string U_TemplateCode { get; set; }
        string U_JobScope { get; set; }
        string U_MOType { get; set; }
        string U_MICode { get; set; }
        string U_MIName { get; set; }
        string U_ProblemCode { get; set; }
        string U_MIClassCode { get; set; }
        string U_MICategoryCode { get; set; }
        string U_Description { get; set; }
        string U_MIExclude { get; set; }
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_Dependent { get; set; }
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_HasAdvRelation { get; set; }
        string U_AdvRelationType { get; set; }
        TimeSpan U_Duration { get; set; }
        TimeSpan U_HoursPerDay { get; set; }
        string U_MOPriority { get; set; }
        string U_MOClassCode { get; set; }
        string U_MOCategoryCode { get; set; }
        string U_ParentMO { get; set; }
    }

    /// <summary>RouteTasks lines (table DORBEFEN_MOT7); as a collection, the current line.</summary>
    public interface IMaintenanceOrderTemplateRouteTasks : IUDOChildBean, IEnumerable<IMaintenanceOrderTemplateRouteTasks>
    {
        /// <summary>The line's number in its table (LineId), read only.</summary>
        int U_LineNum { get; }
        int U_Sequence { get; set; }
        /// <summary>
        /// Plain integer set by the caller; the template's validation does not check it against any
        /// route template line.
        /// </summary>
        int U_TemplateLineNo { get; set; }
        /// <summary>
        /// An empty route task code makes Validate delete the line before saving.
        /// </summary>
        string U_TaskCode { get; set; }
        string U_TaskName { get; set; }
        string U_Trade { get; set; }
        TimeSpan U_EstimatedDuration { get; set; }
        int U_PeopleRequired { get; set; }
    }

    /// <summary>RouteChecklists lines (table DORBEFEN_MOT8); as a collection, the current line.</summary>
    public partial interface IMaintenanceOrderTemplateRouteChecklists : IUDOChildBean, IEnumerable<IMaintenanceOrderTemplateRouteChecklists>
    {
        /// <summary>The line's number in its table (LineId), read only.</summary>
        int U_LineNum { get; }
        int U_Sequence { get; set; }
        /// <summary>
        /// Plain integer set by the caller; nothing in the template's validation checks it against
        /// the route task lines.
        /// </summary>
        int U_RouteTaskLineNum { get; set; }
        /// <summary>
        /// An empty check code makes Validate delete this route checklist line.
        /// </summary>
        string U_CheckCode { get; set; }
        string U_CheckScope { get; set; }
        CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.CheckpointType U_Type { get; set; }
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_RequiredEntry { get; set; }
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_Done { get; set; }
        /// <summary>
        /// With U_MICode below, this is what UpdateChecklistDataSources(true) passes to
        /// GetEffectiveMeter for the route line.
        /// </summary>
        string U_MeterType { get; set; }
        string U_Findings { get; set; }
        string U_MICode { get; set; }
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_FollowUp { get; set; }
        string U_MemoFollowUp { get; set; }
        CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.FollowUpSource U_SourceFollowUp { get; set; }
        string U_Remarks { get; set; }
        string U_Aspect { get; set; }
        string U_AspectDescription { get; set; }
        string U_PointType { get; set; }
        string U_PointTypeDescription { get; set; }
        string U_TemplateMO { get; set; }
        CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.MaintenanceOrderStatus U_MainOrderStatus { get; set; }
        string U_MainOrderPriority { get; set; }
    }

    /// <summary>RouteMaterials lines (table DORBEFEN_MOT9); as a collection, the current line.</summary>
    public interface IMaintenanceOrderTemplateRouteMaterials : IUDOChildBean, IEnumerable<IMaintenanceOrderTemplateRouteMaterials>
    {
        /// <summary>The line's number in its table (LineId), read only.</summary>
        int U_LineNum { get; }
        int U_TemplateLineNo { get; set; }
        string U_MaterialListCode { get; set; }
        string U_MaterialListDesc { get; set; }
        string U_MaterialListClass { get; set; }
        /// <summary>
        /// An empty item code makes Validate delete this route material line.
        /// </summary>
        string U_ItemCode { get; set; }
        string U_ItemName { get; set; }
        string U_RevisionCode { get; set; }
        string U_MICode { get; set; }
        string U_MIName { get; set; }
        string U_SerialNo { get; set; }
        string U_EquipmentCard { get; set; }
        double U_Quantity { get; set; }
        string U_UoM { get; set; }
        string U_WhsCode { get; set; }
        string U_IssueType { get; set; }
        double U_Hours { get; set; }
        double U_TotalHours { get; set; }
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_Safety { get; set; }
    }

    /// <summary>RouteTools lines (table DORBEFEN_MOT10); as a collection, the current line.</summary>
    public interface IMaintenanceOrderTemplateRouteTools : IUDOChildBean, IEnumerable<IMaintenanceOrderTemplateRouteTools>
    {
        /// <summary>The line's number in its table (LineId), read only.</summary>
        int U_LineNum { get; }
        int U_TemplateLineNo { get; set; }
        /// <summary>
        /// An empty item code makes Validate delete this route tool line.
        /// </summary>
        string U_ItemCode { get; set; }
        string U_ItemName { get; set; }
        string U_RevisionCode { get; set; }
        string U_MICode { get; set; }
        string U_MIName { get; set; }
        string U_SerialNo { get; set; }
        string U_EquipmentCard { get; set; }
        string U_Description { get; set; }
        double U_Quantity { get; set; }
        string U_UoM { get; set; }
        string U_WhsCode { get; set; }
        string U_IssueType { get; set; }
        double U_Hours { get; set; }
        double U_TotalHours { get; set; }
        string U_MO { get; set; }
        TimeSpan U_Duration { get; set; }
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_Safety { get; set; }
    }
}
