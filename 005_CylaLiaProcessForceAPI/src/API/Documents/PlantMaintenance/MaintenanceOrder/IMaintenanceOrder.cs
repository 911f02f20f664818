/*
 * Declares the contract for a maintenance order: header columns as get/set properties and twelve
 * child line collections as get-only properties, each typed by its own interface. Every line
 * interface extends IUDOChildBean and an IEnumerable of itself. Lines in different tables relate
 * only through plain integer columns such as U_TaskLineNum, U_RouteTaskLineNum and
 * U_MainOrderLineNo, and nothing declared here ties those values to an existing line. The four
 * Route collections repeat the task, checklist, material and tool columns, each adding one of
 * those integer link columns.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrder
{
    /// <summary>Maintenance order (UDO DORBEFEN_MainOrd, header DORBEFEN_OMTR).</summary>
    public interface IMaintenanceOrder : IUDOBean, UIUDOBean
    {
        /// <summary>
        /// DocEntry, DocNum and Series are plain ints with setters. The interface itself does not
        /// make any of them read-only.
        /// </summary>
        int DocEntry { get; set; }
        int DocNum { get; set; }
        int Series { get; set; }
        /// <summary>
        /// The maintainable item is named by code and name, with problem, class and category codes.
        /// All are strings, so the type does not check them against a maintainable item record.
        /// </summary>
        string U_MICode { get; set; }
        string U_MIName { get; set; }
        string U_ProblemCode { get; set; }
        string U_MIClassCode { get; set; }
        string U_MICategoryCode { get; set; }
        string U_TemplateMO { get; set; }
        string U_MIExclude { get; set; }
        string U_MODependent { get; set; }
        string U_JobScope { get; set; }
        string U_MOType { get; set; }
        /// <summary>
        /// The status uses Common.MaintenanceOrderStatus, the same enum as U_MainOrderStatus on
        /// checklist and route checklist lines.
        /// </summary>
        CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.MaintenanceOrderStatus U_MOStatus { get; set; }
        string U_MOPriority { get; set; }
        string U_MOClassCode { get; set; }
        string U_MOCategoryCode { get; set; }
        /// <summary>
        /// Duration and hours per day are TimeSpan values. The schedule start and end are each
        /// split across a DateTime date and an int time, so a change to one half should be matched
        /// in the other.
        /// </summary>
        TimeSpan U_Duration { get; set; }
        TimeSpan U_HoursPerDay { get; set; }
        DateTime U_SchStartDate { get; set; }
        DateTime U_SchEndDate { get; set; }
        int U_SchStartTime { get; set; }
        int U_SchEndTime { get; set; }
        string U_MILocation { get; set; }
        string U_Dependence { get; set; }
        /// <summary>
        /// U_Warranty is a YesNoType, whereas U_MIExclude, U_MODependent and U_Dependence above are
        /// plain strings.
        /// </summary>
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_Warranty { get; set; }
        string U_AssignedBy { get; set; }
        string U_AssignedTo { get; set; }
        string U_Memo { get; set; }
        /// <summary>
        /// The header holds one material list as code, name and class. Route material lines carry
        /// the same trio per line as code, description and class.
        /// </summary>
        string U_MaterialListCode { get; set; }
        string U_MaterialListName { get; set; }
        string U_MaterialListClass { get; set; }
        string U_Remarks { get; set; }
        /// <summary>
        /// The closing data is a set of separate codes for problem, failure, cause and action, plus
        /// a non-nullable close date.
        /// </summary>
        string U_ClosingProblemCode { get; set; }
        string U_FailureCode { get; set; }
        string U_CauseCode { get; set; }
        string U_ActionCode { get; set; }
        DateTime U_CloseDate { get; set; }
        /// <summary>
        /// The project and five dimension columns use the same names as on the maintainable item
        /// header.
        /// </summary>
        string U_FinancialProject { get; set; }
        string U_Dimension1 { get; set; }
        string U_Dimension2 { get; set; }
        string U_Dimension3 { get; set; }
        string U_Dimension4 { get; set; }
        string U_Dimension5 { get; set; }
        /// <summary>
        /// All twelve collections are get-only, so callers work with lines through them but cannot
        /// swap one out.
        /// </summary>
        ITask Tasks { get; }
        IChecklist Checklists { get; }
        IMaterial Materials { get; }
        ITool Tools { get; }
        IMaintenanceOrderAttachments Attachments { get; }
        IMaintenanceOrderActivities Activities { get; }
        IDocument Documents { get; }
        IRouteMaintenanceOrder RouteMaintenanceOrders { get; }
        IRouteTask RouteTasks { get; }
        IRouteChecklist RouteChecklists { get; }
        IRouteMaterial RouteMaterials { get; }
        IRouteTool RouteTools { get; }
    }

    /// <summary>Tasks lines (table DORBEFEN_MTR1); as a collection, the current line.</summary>
    public interface ITask : IUDOChildBean, IEnumerable<ITask>
    {
        /// <summary>The line's number in its table (LineId), read only.</summary>
        int U_LineNum { get; }
        /// <summary>
        /// U_Sequence is a settable int separate from the read-only U_LineNum, so reordering tasks
        /// changes this value, not the line number.
        /// </summary>
        int U_Sequence { get; set; }
        string U_TaskCode { get; set; }
        string U_TaskName { get; set; }
        string U_Trade { get; set; }
        /// <summary>
        /// The estimated duration is a TimeSpan, and the people count is an int with no range
        /// declared.
        /// </summary>
        TimeSpan U_EstimatedDuration { get; set; }
        int U_PeopleRequired { get; set; }
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_Done { get; set; }
    }

    /// <summary>Checklists lines (table DORBEFEN_MTR2); as a collection, the current line.</summary>
    public partial interface IChecklist : IUDOChildBean, IEnumerable<IChecklist>
    {
        /// <summary>The line's number in its table (LineId), read only.</summary>
        int U_LineNum { get; }
        /// <summary>
        /// U_TaskLineNum is a settable int that, by name, pairs a checklist line with a task line.
        /// The interface enforces no match.
        /// </summary>
        int U_TaskLineNum { get; set; }
        int U_Sequence { get; set; }
        string U_CheckCode { get; set; }
        string U_CheckScope { get; set; }
        /// <summary>
        /// U_Type uses Common.CheckpointType. U_RequiredEntry and U_Done are separate YesNoType
        /// flags.
        /// </summary>
        CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.CheckpointType U_Type { get; set; }
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_RequiredEntry { get; set; }
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_Done { get; set; }
        string U_MeterType { get; set; }
        string U_ReadingDocNo { get; set; }
        string U_Findings { get; set; }
        string U_MICode { get; set; }
        /// <summary>
        /// A follow-up is described by a flag, a memo and a FollowUpSource enum, all settable
        /// independently.
        /// </summary>
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_FollowUp { get; set; }
        string U_MemoFollowUp { get; set; }
        CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.FollowUpSource U_SourceFollowUp { get; set; }
        string U_Remarks { get; set; }
        /// <summary>
        /// The aspect point id, method and condition columns share names with the maintainable
        /// item's AspectPoint and Condition lines.
        /// </summary>
        string U_AspectPointId { get; set; }
        string U_AspectPointDescription { get; set; }
        string U_MethodCode { get; set; }
        string U_Condition { get; set; }
        /// <summary>
        /// U_EMReading and U_InspectionValue are doubles. Their statuses, U_MRStatus and
        /// U_InspStatus, are plain strings.
        /// </summary>
        double U_EMReading { get; set; }
        string U_MRStatus { get; set; }
        string U_InspectionDocNo { get; set; }
        double U_InspectionValue { get; set; }
        string U_InspStatus { get; set; }
        /// <summary>
        /// Each checklist line can carry its own template and main order status, priority and
        /// document, apart from the header's.
        /// </summary>
        string U_TemplateMO { get; set; }
        CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.MaintenanceOrderStatus U_MainOrderStatus { get; set; }
        string U_MainOrderPriority { get; set; }
        string U_MainOrderDocument { get; set; }
        CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.ConfidenceRating U_ConfidenceRating { get; set; }
        /// <summary>
        /// U_Completed is a flag distinct from U_Done on the same line.
        /// </summary>
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_Completed { get; set; }
    }

    /// <summary>Materials lines (table DORBEFEN_MTR3); as a collection, the current line.</summary>
    public interface IMaterial : IUDOChildBean, IEnumerable<IMaterial>
    {
        /// <summary>The line's number in its table (LineId), read only.</summary>
        int U_LineNum { get; }
        /// <summary>
        /// Among the four item line interfaces (materials, tools and their route forms), only
        /// materials declare U_ActualQty beside U_Quantity.
        /// </summary>
        string U_ItemCode { get; set; }
        string U_ItemName { get; set; }
        string U_RevisionCode { get; set; }
        string U_MICode { get; set; }
        string U_MIName { get; set; }
        string U_SerialNo { get; set; }
        string U_EquipmentCard { get; set; }
        double U_Quantity { get; set; }
        double U_ActualQty { get; set; }
        string U_UoM { get; set; }
        string U_WhsCode { get; set; }
        string U_IssueType { get; set; }
        /// <summary>
        /// U_Hours and U_TotalHours are independent doubles; no relation between them is declared.
        /// </summary>
        double U_Hours { get; set; }
        double U_TotalHours { get; set; }
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_Safety { get; set; }
    }

    /// <summary>Tools lines (table DORBEFEN_MTR4); as a collection, the current line.</summary>
    public interface ITool : IUDOChildBean, IEnumerable<ITool>
    {
        /// <summary>The line's number in its table (LineId), read only.</summary>
        int U_LineNum { get; }
        /// <summary>
        /// Tool lines add U_Description, a U_MO string and a TimeSpan U_Duration to the material
        /// columns, and have no actual quantity.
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

    /// <summary>Attachments lines (table DORBEFEN_MTR5); as a collection, the current line.</summary>
    public interface IMaintenanceOrderAttachments : IUDOChildBean, IEnumerable<IMaintenanceOrderAttachments>
    {
        /// <summary>
        /// The attachment, activity and document line interfaces declare no U_LineNum, unlike the
        /// other nine.
        /// </summary>
        string U_FullPath { get; set; }
        string U_Path { get; set; }
        string U_FileName { get; set; }
        DateTime U_AttDate { get; set; }
    }

    /// <summary>Activities lines (table DORBEFEN_MTR6); as a collection, the current line.</summary>
    public interface IMaintenanceOrderActivities : IUDOChildBean, IEnumerable<IMaintenanceOrderActivities>
    {
        /// <summary>
        /// Activity lines hold only a card code and a priority string.
        /// </summary>
        string U_CardCode { get; set; }
        string U_Priority { get; set; }
    }

    /// <summary>Documents lines (table DORBEFEN_MTR7); as a collection, the current line.</summary>
    public interface IDocument : IUDOChildBean, IEnumerable<IDocument>
    {
        /// <summary>
        /// Each document line holds three references of the same shape, Oper, Base and Adjust, each
        /// as entry, type and line, plus an item reference. Here U_ItemType is a string, not the
        /// ItemType enum.
        /// </summary>
        int U_OperEntry { get; set; }
        int U_OperDocNum { get; set; }
        string U_OperType { get; set; }
        int U_OperLine { get; set; }
        int U_BaseEntry { get; set; }
        string U_BaseType { get; set; }
        int U_BaseLine { get; set; }
        string U_ItemCode { get; set; }
        string U_ItemType { get; set; }
        int U_ItemLine { get; set; }
        double U_Quantity { get; set; }
        string U_WhsCode { get; set; }
        int U_AdjustEntry { get; set; }
        string U_AdjustType { get; set; }
        int U_AdjustLine { get; set; }
        /// <summary>
        /// U_ResidualQty is a double and U_TimeEntry an int, both settable with no range declared.
        /// </summary>
        double U_ResidualQty { get; set; }
        int U_TimeEntry { get; set; }
    }

    /// <summary>RouteMaintenanceOrders lines (table DORBEFEN_MTR8); as a collection, the current line.</summary>
    public interface IRouteMaintenanceOrder : IUDOChildBean, IEnumerable<IRouteMaintenanceOrder>
    {
        /// <summary>The line's number in its table (LineId), read only.</summary>
        int U_LineNum { get; }
        /// <summary>
        /// Route order lines repeat most header columns per line and add a code, a U_MI flag, a
        /// U_MODoc reference and advanced relation fields.
        /// </summary>
        int U_Sequence { get; set; }
        string U_Code { get; set; }
        string U_MICode { get; set; }
        string U_MIName { get; set; }
        string U_ProblemCode { get; set; }
        string U_MIClassCode { get; set; }
        string U_MICategoryCode { get; set; }
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_MI { get; set; }
        string U_MODoc { get; set; }
        string U_MIExclude { get; set; }
        string U_MODependent { get; set; }
        string U_JobScope { get; set; }
        string U_MOType { get; set; }
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_HasAdvRelation { get; set; }
        string U_AdvRelationType { get; set; }
        string U_MOPriority { get; set; }
        string U_MOClassCode { get; set; }
        string U_MOCategoryCode { get; set; }
        TimeSpan U_Duration { get; set; }
        TimeSpan U_HoursPerDay { get; set; }
        string U_Remaining { get; set; }
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_Warranty { get; set; }
        /// <summary>
        /// Completion is both a YesNoType flag and a double U_Percent. U_Remaining is a string, so
        /// nothing computes one from the other here.
        /// </summary>
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_Complete { get; set; }
        /// <summary>
        /// As on the header, each end of the schedule is a DateTime date plus an int time.
        /// </summary>
        DateTime U_StartDate { get; set; }
        int U_StartTime { get; set; }
        DateTime U_EndDate { get; set; }
        int U_EndTime { get; set; }
        double U_Percent { get; set; }
        /// <summary>
        /// U_Dependent is a YesNoType here, while the header's U_MODependent is a string.
        /// </summary>
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_Dependent { get; set; }
        string U_Source { get; set; }
        string U_Dependence { get; set; }
        string U_Branch { get; set; }
        string U_MO { get; set; }
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_Print { get; set; }
    }

    /// <summary>RouteTasks lines (table DORBEFEN_MTR9); as a collection, the current line.</summary>
    public interface IRouteTask : IUDOChildBean, IEnumerable<IRouteTask>
    {
        /// <summary>The line's number in its table (LineId), read only.</summary>
        int U_LineNum { get; }
        /// <summary>
        /// U_MainOrderLineNo is the integer link from a route task to a route order line; the route
        /// material and route tool lines declare the same column.
        /// </summary>
        int U_MainOrderLineNo { get; set; }
        int U_Sequence { get; set; }
        string U_TaskCode { get; set; }
        string U_TaskName { get; set; }
        string U_Trade { get; set; }
        TimeSpan U_EstimatedDuration { get; set; }
        int U_PeopleRequired { get; set; }
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_Done { get; set; }
    }

    /// <summary>RouteChecklists lines (table DORBEFEN_MTR10); as a collection, the current line.</summary>
    public partial interface IRouteChecklist : IUDOChildBean, IEnumerable<IRouteChecklist>
    {
        /// <summary>The line's number in its table (LineId), read only.</summary>
        int U_LineNum { get; }
        /// <summary>
        /// Route checklist lines link through U_RouteTaskLineNum rather than U_TaskLineNum. They
        /// have no meter reading, inspection, confidence or completed columns.
        /// </summary>
        int U_RouteTaskLineNum { get; set; }
        int U_Sequence { get; set; }
        string U_CheckCode { get; set; }
        string U_CheckScope { get; set; }
        CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.CheckpointType U_Type { get; set; }
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_RequiredEntry { get; set; }
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_Done { get; set; }
        string U_MeterType { get; set; }
        string U_ReadingDocNo { get; set; }
        string U_Findings { get; set; }
        string U_MICode { get; set; }
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_FollowUp { get; set; }
        string U_MemoFollowUp { get; set; }
        CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.FollowUpSource U_SourceFollowUp { get; set; }
        string U_Remarks { get; set; }
        /// <summary>
        /// Here the aspect and point type are named directly, where direct checklist lines use an
        /// aspect point id.
        /// </summary>
        string U_Aspect { get; set; }
        string U_AspectDescription { get; set; }
        string U_PointType { get; set; }
        string U_PointTypeDescription { get; set; }
        string U_MethodCode { get; set; }
        string U_Condition { get; set; }
        string U_TemplateMO { get; set; }
        CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.MaintenanceOrderStatus U_MainOrderStatus { get; set; }
        string U_MainOrderPriority { get; set; }
        string U_MainOrderDocument { get; set; }
    }

    /// <summary>RouteMaterials lines (table DORBEFEN_MTR11); as a collection, the current line.</summary>
    public interface IRouteMaterial : IUDOChildBean, IEnumerable<IRouteMaterial>
    {
        /// <summary>The line's number in its table (LineId), read only.</summary>
        int U_LineNum { get; }
        /// <summary>
        /// Each route material line carries its own material list code, description and class.
        /// </summary>
        int U_MainOrderLineNo { get; set; }
        string U_MaterialListCode { get; set; }
        string U_MaterialListDesc { get; set; }
        string U_MaterialListClass { get; set; }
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

    /// <summary>RouteTools lines (table DORBEFEN_MTR12); as a collection, the current line.</summary>
    public interface IRouteTool : IUDOChildBean, IEnumerable<IRouteTool>
    {
        /// <summary>The line's number in its table (LineId), read only.</summary>
        int U_LineNum { get; }
        /// <summary>
        /// Route tool lines repeat the direct tool columns after the U_MainOrderLineNo link.
        /// </summary>
        int U_MainOrderLineNo { get; set; }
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
        /// <summary>
        /// U_MO is a string reference, and U_Duration is a TimeSpan, as on direct tool lines.
        /// </summary>
        string U_MO { get; set; }
        TimeSpan U_Duration { get; set; }
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_Safety { get; set; }
    }
}
