/*
 * Maps a maintenance order document onto its header table DORBEFEN_OMTR, keyed by DocEntry, and
 * onto twelve line collections, one for each table from DORBEFEN_MTR1 to DORBEFEN_MTR12. The
 * constructor creates every collection and registers it with the order. Each collection object is
 * also a cursor: its typed properties read and write the current line's fields, so callers select
 * a line before touching it. Validate removes checklist and route checklist rows that have no
 * check code, so those rows are not saved. UpdateChecklistDataSources walks the checklist lines,
 * runs meter and aspect point lookups for each line, fills the DS_ values and then puts the cursor
 * back where it was.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrder
{
    [UDOObject(ObjectTypes.MaintenanceOrder, ObjectTypes.MainOrder_Document, ObjectTypes.otProdMaintenanceOrder, ObjectTypes.ptk_MaintenanceOrder, ObjectTypes.maintenanceOrder, ObjectTypes.MaintOrder, ObjectTypes.U_PMMaintenanceOrder, ObjectTypes.AssetMaintenanceOrder, ObjectTypes.DORBEFEN_OPMO, ObjectTypes.UDO_D_MaintenanceOrder, ObjectTypes.otMaintenanceAction, ObjectTypes.DORBEFEN_CMOR, ObjectTypes.PFC_MAINORDUDO, ObjectTypes.ProcessOrder, ObjectTypes.otMainOrder, ObjectTypes.DORBEFEN_OMTN)]
    public partial class MaintenanceOrder : UDOBean, IMaintenanceOrder
    {
        /// <summary>
        /// Each collection is built once in the constructor and never replaced. The interface-typed
        /// properties further down return these same fields, which is why
        /// UpdateChecklistDataSources can cast Checklists and RouteChecklists back to their
        /// concrete classes.
        /// </summary>
        private readonly MaintenanceOrderTasks tasks;
        private readonly MaintenanceOrderChecklists checklists;
        private readonly MaintenanceOrderMaterials materials;
        private readonly MaintenanceOrderToolLines tools;
        private readonly MaintenanceOrderAttachments attachments;
        private readonly MaintenanceOrderActivities activities;
        private readonly MaintenanceOrderDocuments documents;
        /// <summary>
        /// The route collections run parallel to the plain ones. The route task, material and tool
        /// lines also carry U_MainOrderLineNo, an int on each line that the plain task, material
        /// and tool lines lack.
        /// </summary>
        private readonly MaintenanceOrderRouteMaintenanceOrders routeMaintenanceOrders;
        private readonly MaintenanceOrderRouteTasks routeTasks;
        private readonly MaintenanceOrderRouteChecklists routeChecklists;
        private readonly MaintenanceOrderRouteMaterials routeMaterials;
        private readonly MaintenanceOrderRouteTools routeTools;

        /// <summary>
        /// The token goes to the base constructor, and the per-line lookups later in this class
        /// pass the bean's Token to CTRecordset. Each child gets this order as its master bean, and
        /// the string beside it is the name it is registered under. Each field keeps the object
        /// RegisterChild hands back, typed as the concrete collection.
        /// </summary>
        public MaintenanceOrder(string token) : base(token)
        {
            // Registration runs in table order, from Tasks on DORBEFEN_MTR1 to RouteTools on
            // DORBEFEN_MTR12, matching each child's TableName override below.
            tasks = RegisterChild(new MaintenanceOrderTasks(this), "Tasks");
            checklists = RegisterChild(new MaintenanceOrderChecklists(this), "Checklists");
            materials = RegisterChild(new MaintenanceOrderMaterials(this), "Materials");
            tools = RegisterChild(new MaintenanceOrderToolLines(this), "Tools");
            attachments = RegisterChild(new MaintenanceOrderAttachments(this), "Attachments");
            activities = RegisterChild(new MaintenanceOrderActivities(this), "Activities");
            documents = RegisterChild(new MaintenanceOrderDocuments(this), "Documents");
            routeMaintenanceOrders = RegisterChild(new MaintenanceOrderRouteMaintenanceOrders(this), "RouteMaintenanceOrders");
            routeTasks = RegisterChild(new MaintenanceOrderRouteTasks(this), "RouteTasks");
            routeChecklists = RegisterChild(new MaintenanceOrderRouteChecklists(this), "RouteChecklists");
            routeMaterials = RegisterChild(new MaintenanceOrderRouteMaterials(this), "RouteMaterials");
            routeTools = RegisterChild(new MaintenanceOrderRouteTools(this), "RouteTools");
        }

        /// <summary>
        /// A checklist or route checklist line without its check code (the line the screen's checklist grids keep to
        /// enter one in, which a task's entry row binds to that task) is not saved, as on the template.
        /// </summary>
        protected override bool Validate()
        {
            // Both checklist collections are handled through their shared ChildBeans base. Rows
            // are read through Childs[i] and FieldDictionary, so the current-line cursor is not
            // used. The loop runs from the last row down, so a deletion only shifts rows that were
            // already checked. Example: rows 0 to 3, where rows 1 and 2 have no code. i=3 keeps
            // row 3, i=2 deletes row 2 and i=1 deletes row 1, leaving the old rows 0 and 3. A null
            // value casts to a null string and counts as empty.
            foreach (ChildBeans lines in new ChildBeans[] { checklists, routeChecklists })
                for (int i = lines.Count - 1; i >= 0; i--)
                    if (string.IsNullOrEmpty((string)lines.Childs[i].FieldDictionary["U_CheckCode"].Value))
                        lines.DelRowAtPos(i);
            // Blank rows are removed rather than reported, so this method always returns true and
            // this check never stops a save.
            return true;
        }

        /// <summary>
        /// The UDO code and the header table name are different fixed strings; the child tables
        /// share the DORBEFEN_MTR prefix with a number suffix.
        /// </summary>
        public override string UDOCode
        {
            get { return "DORBEFEN_MainOrd"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OMTR"; }
        }

        /// <summary>
        /// DocEntry is the key column, the same field that the DocEntry property below reads and
        /// writes.
        /// </summary>
        public override string KeyName
        {
            get { return "DocEntry"; }
        }

        /// <summary>
        /// Header fields call Get and Set without a field name, while several line classes pass
        /// "LineId" explicitly. DocEntry, DocNum and Series are plain ints like the other numeric
        /// fields.
        /// </summary>
        public int DocEntry { get { return Get<int>(); } set { Set(value); } }
        public int DocNum { get { return Get<int>(); } set { Set(value); } }
        public int Series { get { return Get<int>(); } set { Set(value); } }
        public string U_MICode { get { return Get<string>(); } set { Set(value); } }
        public string U_MIName { get { return Get<string>(); } set { Set(value); } }
        public string U_ProblemCode { get { return Get<string>(); } set { Set(value); } }
        public string U_MIClassCode { get { return Get<string>(); } set { Set(value); } }
        public string U_MICategoryCode { get { return Get<string>(); } set { Set(value); } }
        public string U_TemplateMO { get { return Get<string>(); } set { Set(value); } }
        public string U_MIExclude { get { return Get<string>(); } set { Set(value); } }
        public string U_MODependent { get { return Get<string>(); } set { Set(value); } }
        public string U_JobScope { get { return Get<string>(); } set { Set(value); } }
        public string U_MOType { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// Status is exposed as the MaintenanceOrderStatus enum rather than a string, unlike
        /// U_MOPriority and the class and category codes beside it.
        /// </summary>
        public CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.MaintenanceOrderStatus U_MOStatus { get { return Get<CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.MaintenanceOrderStatus>(); } set { Set(value); } }
        public string U_MOPriority { get { return Get<string>(); } set { Set(value); } }
        public string U_MOClassCode { get { return Get<string>(); } set { Set(value); } }
        public string U_MOCategoryCode { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// Duration and hours per day go through Common.DurationField with the whole
        /// FieldDictionary instead of Get and Set, and surface as TimeSpan. SetDefaultEndDate
        /// splits U_Duration by U_HoursPerDay in ticks. An hours per day of zero, or of a full day
        /// or more, makes it add the duration straight through.
        /// </summary>
        public TimeSpan U_Duration { get { return Common.DurationField.Get(FieldDictionary); } set { Common.DurationField.Set(FieldDictionary, value); } }
        /// <summary>
        /// Example: a start at 08:00 with a 20 h duration and 8 h per day gives 2 whole days with 4
        /// h left, so the end is two days later at 12:00. A 16 h duration divides evenly, so one
        /// day is taken back and the end is the next day at 16:00.
        /// </summary>
        public TimeSpan U_HoursPerDay { get { return Common.DurationField.Get(FieldDictionary); } set { Common.DurationField.Set(FieldDictionary, value); } }
        /// <summary>
        /// Each schedule point is a date plus a separate int time, which the schedule methods read
        /// as HHMM, so 930 is 09:30 and 1745 is 17:45. A date equal to default(DateTime) counts as
        /// not set. SetDefaultEndDate writes both U_SchEndDate and U_SchEndTime.
        /// </summary>
        public DateTime U_SchStartDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_SchEndDate { get { return Get<DateTime>(); } set { Set(value); } }
        public int U_SchStartTime { get { return Get<int>(); } set { Set(value); } }
        public int U_SchEndTime { get { return Get<int>(); } set { Set(value); } }
        public string U_MILocation { get { return Get<string>(); } set { Set(value); } }
        public string U_Dependence { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// Flags such as U_Warranty use the YesNoType enum rather than a string.
        /// </summary>
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_Warranty { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
        public string U_AssignedBy { get { return Get<string>(); } set { Set(value); } }
        public string U_AssignedTo { get { return Get<string>(); } set { Set(value); } }
        public string U_Memo { get { return Get<string>(); } set { Set(value); } }
        public string U_MaterialListCode { get { return Get<string>(); } set { Set(value); } }
        public string U_MaterialListName { get { return Get<string>(); } set { Set(value); } }
        public string U_MaterialListClass { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        public string U_ClosingProblemCode { get { return Get<string>(); } set { Set(value); } }
        public string U_FailureCode { get { return Get<string>(); } set { Set(value); } }
        public string U_CauseCode { get { return Get<string>(); } set { Set(value); } }
        public string U_ActionCode { get { return Get<string>(); } set { Set(value); } }
        public DateTime U_CloseDate { get { return Get<DateTime>(); } set { Set(value); } }
        /// <summary>
        /// The financial project and the five dimension codes are plain strings on the header; none
        /// of the line classes carries them.
        /// </summary>
        public string U_FinancialProject { get { return Get<string>(); } set { Set(value); } }
        public string U_Dimension1 { get { return Get<string>(); } set { Set(value); } }
        public string U_Dimension2 { get { return Get<string>(); } set { Set(value); } }
        public string U_Dimension3 { get { return Get<string>(); } set { Set(value); } }
        public string U_Dimension4 { get { return Get<string>(); } set { Set(value); } }
        public string U_Dimension5 { get { return Get<string>(); } set { Set(value); } }

        /// <summary>
        /// Each collection property returns the child object typed as its interface. That object is
        /// both the list and the cursor: after SetCurrentLine, its field properties act on the
        /// selected line, which UpdateChecklistDataSources relies on.
        /// </summary>
        public ITask Tasks
        {
            get { return tasks; }
        }

        public IChecklist Checklists
        {
            get { return checklists; }
        }

        public IMaterial Materials
        {
            get { return materials; }
        }

        public ITool Tools
        {
            get { return tools; }
        }

        public IMaintenanceOrderAttachments Attachments
        {
            get { return attachments; }
        }

        public IMaintenanceOrderActivities Activities
        {
            get { return activities; }
        }

        public IDocument Documents
        {
            get { return documents; }
        }

        public IRouteMaintenanceOrder RouteMaintenanceOrders
        {
            get { return routeMaintenanceOrders; }
        }

        public IRouteTask RouteTasks
        {
            get { return routeTasks; }
        }

        public IRouteChecklist RouteChecklists
        {
            get { return routeChecklists; }
        }

        public IRouteMaterial RouteMaterials
        {
            get { return routeMaterials; }
        }

        public IRouteTool RouteTools
        {
            get { return routeTools; }
        }
    }

    /// <summary>
    /// Task lines are stored on DORBEFEN_MTR1. The class implements ITask itself, so one instance
    /// serves every task line through its current-line cursor instead of holding one object per
    /// line.
    /// </summary>
    public class MaintenanceOrderTasks : ChildBeans<ITask>, ITask
    {
        /// <summary>
        /// U_LineNum is read-only. Task, checklist, route task and route checklist lines number
        /// themselves through NumberedLineId(). Material, tool, route order, route material and
        /// route tool lines read the LineId field directly.
        /// </summary>
        public int U_LineNum { get { return NumberedLineId(); } }
        public MaintenanceOrderTasks(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_MTR1"; }
        }

        public int U_Sequence { get { return Get<int>(); } set { Set(value); } }
        public string U_TaskCode { get { return Get<string>(); } set { Set(value); } }
        public string U_TaskName { get { return Get<string>(); } set { Set(value); } }
        public string U_Trade { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// Estimated duration is a TimeSpan handled through DurationField like the header's
        /// U_Duration, beside plain ints for sequence and people required.
        /// </summary>
        public TimeSpan U_EstimatedDuration { get { return Common.DurationField.Get(FieldDictionary); } set { Common.DurationField.Set(FieldDictionary, value); } }
        public int U_PeopleRequired { get { return Get<int>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_Done { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
    }

    public partial class MaintenanceOrderChecklists : ChildBeans<IChecklist>, IChecklist
    {
        /// <summary>
        /// Checklist lines are stored on DORBEFEN_MTR2. The class is partial, and its other part
        /// adds the DS_ members that UpdateChecklistDataSources fills.
        /// </summary>
        public int U_LineNum { get { return NumberedLineId(); } }
        public MaintenanceOrderChecklists(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_MTR2"; }
        }

        /// <summary>
        /// U_TaskLineNum is a settable int. Validate drops a row with an empty U_CheckCode whatever
        /// this field holds.
        /// </summary>
        public int U_TaskLineNum { get { return Get<int>(); } set { Set(value); } }
        public int U_Sequence { get { return Get<int>(); } set { Set(value); } }
        public string U_CheckCode { get { return Get<string>(); } set { Set(value); } }
        public string U_CheckScope { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.CheckpointType U_Type { get { return Get<CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.CheckpointType>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_RequiredEntry { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_Done { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
        /// <summary>
        /// U_MeterType together with U_MICode selects the meter row that UpdateChecklistDataSources
        /// looks up for this line. If either is empty, DS_MeterUnit and DS_PhysicalMICode become
        /// empty strings.
        /// </summary>
        public string U_MeterType { get { return Get<string>(); } set { Set(value); } }
        public string U_ReadingDocNo { get { return Get<string>(); } set { Set(value); } }
        public string U_Findings { get { return Get<string>(); } set { Set(value); } }
        public string U_MICode { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_FollowUp { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
        public string U_MemoFollowUp { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.FollowUpSource U_SourceFollowUp { get { return Get<CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.FollowUpSource>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// U_AspectPointId together with U_MICode picks the DORBEFEN_MIT6 row whose U_Uom becomes
        /// DS_UoM; U_AspectPointDescription takes no part in that lookup.
        /// </summary>
        public string U_AspectPointId { get { return Get<string>(); } set { Set(value); } }
        public string U_AspectPointDescription { get { return Get<string>(); } set { Set(value); } }
        public string U_MethodCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Condition { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// Readings and inspection values are doubles, each beside its own status and document
        /// number string.
        /// </summary>
        public double U_EMReading { get { return Get<double>(); } set { Set(value); } }
        public string U_MRStatus { get { return Get<string>(); } set { Set(value); } }
        public string U_InspectionDocNo { get { return Get<string>(); } set { Set(value); } }
        public double U_InspectionValue { get { return Get<double>(); } set { Set(value); } }
        public string U_InspStatus { get { return Get<string>(); } set { Set(value); } }
        public string U_TemplateMO { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// The checklist line has its own status, priority and document fields. Its status uses the
        /// same MaintenanceOrderStatus enum as the header's U_MOStatus but is set separately.
        /// </summary>
        public CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.MaintenanceOrderStatus U_MainOrderStatus { get { return Get<CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.MaintenanceOrderStatus>(); } set { Set(value); } }
        public string U_MainOrderPriority { get { return Get<string>(); } set { Set(value); } }
        public string U_MainOrderDocument { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.ConfidenceRating U_ConfidenceRating { get { return Get<CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.ConfidenceRating>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_Completed { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
    }

    public class MaintenanceOrderMaterials : ChildBeans<IMaterial>, IMaterial
    {
        /// <summary>
        /// U_LineNum is read-only and taken from the LineId field directly rather than through
        /// NumberedLineId().
        /// </summary>
        public int U_LineNum { get { return Get<int>("LineId"); } }
        public MaintenanceOrderMaterials(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_MTR3"; }
        }

        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
        public string U_ItemName { get { return Get<string>(); } set { Set(value); } }
        public string U_RevisionCode { get { return Get<string>(); } set { Set(value); } }
        public string U_MICode { get { return Get<string>(); } set { Set(value); } }
        public string U_MIName { get { return Get<string>(); } set { Set(value); } }
        public string U_SerialNo { get { return Get<string>(); } set { Set(value); } }
        public string U_EquipmentCard { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// Planned and actual quantity are separate doubles. U_Hours and U_TotalHours are also
        /// doubles rather than TimeSpan.
        /// </summary>
        public double U_Quantity { get { return Get<double>(); } set { Set(value); } }
        public double U_ActualQty { get { return Get<double>(); } set { Set(value); } }
        public string U_UoM { get { return Get<string>(); } set { Set(value); } }
        public string U_WhsCode { get { return Get<string>(); } set { Set(value); } }
        public string U_IssueType { get { return Get<string>(); } set { Set(value); } }
        public double U_Hours { get { return Get<double>(); } set { Set(value); } }
        public double U_TotalHours { get { return Get<double>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_Safety { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
    }

    /// <summary>
    /// Tool lines are stored on DORBEFEN_MTR4. They hold the same item fields as material lines,
    /// plus a description, an order reference in U_MO and a TimeSpan duration, but no actual
    /// quantity.
    /// </summary>
    public class MaintenanceOrderToolLines : ChildBeans<ITool>, ITool
    {
        public int U_LineNum { get { return Get<int>("LineId"); } }
        public MaintenanceOrderToolLines(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_MTR4"; }
        }

        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
        public string U_ItemName { get { return Get<string>(); } set { Set(value); } }
        public string U_RevisionCode { get { return Get<string>(); } set { Set(value); } }
        public string U_MICode { get { return Get<string>(); } set { Set(value); } }
        public string U_MIName { get { return Get<string>(); } set { Set(value); } }
        public string U_SerialNo { get { return Get<string>(); } set { Set(value); } }
        public string U_EquipmentCard { get { return Get<string>(); } set { Set(value); } }
        public string U_Description { get { return Get<string>(); } set { Set(value); } }
        public double U_Quantity { get { return Get<double>(); } set { Set(value); } }
        public string U_UoM { get { return Get<string>(); } set { Set(value); } }
        public string U_WhsCode { get { return Get<string>(); } set { Set(value); } }
        public string U_IssueType { get { return Get<string>(); } set { Set(value); } }
        public double U_Hours { get { return Get<double>(); } set { Set(value); } }
        public double U_TotalHours { get { return Get<double>(); } set { Set(value); } }
        public string U_MO { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// The tool line's duration goes through DurationField like the header's, while its hours
        /// stay doubles.
        /// </summary>
        public TimeSpan U_Duration { get { return Common.DurationField.Get(FieldDictionary); } set { Common.DurationField.Set(FieldDictionary, value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_Safety { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
    }

    /// <summary>
    /// Attachment lines are stored on DORBEFEN_MTR5 and have no U_LineNum. U_FullPath, U_Path and
    /// U_FileName are separate strings, and setting one does not update the others.
    /// </summary>
    public class MaintenanceOrderAttachments : ChildBeans<IMaintenanceOrderAttachments>, IMaintenanceOrderAttachments
    {
        public MaintenanceOrderAttachments(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_MTR5"; }
        }

        public string U_FullPath { get { return Get<string>(); } set { Set(value); } }
        public string U_Path { get { return Get<string>(); } set { Set(value); } }
        public string U_FileName { get { return Get<string>(); } set { Set(value); } }
        public DateTime U_AttDate { get { return Get<DateTime>(); } set { Set(value); } }
    }

    /// <summary>
    /// Activity lines are stored on DORBEFEN_MTR6 and keep only U_CardCode and U_Priority.
    /// </summary>
    public class MaintenanceOrderActivities : ChildBeans<IMaintenanceOrderActivities>, IMaintenanceOrderActivities
    {
        public MaintenanceOrderActivities(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_MTR6"; }
        }

        public string U_CardCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Priority { get { return Get<string>(); } set { Set(value); } }
    }

    /// <summary>
    /// Document lines are stored on DORBEFEN_MTR7. They record links as entry, type and line
    /// triples under the Oper, Base and Adjust prefixes, plus an item code, type and line.
    /// U_OperDocNum, quantity, warehouse, residual quantity and U_TimeEntry sit alongside. Entries
    /// and lines are ints; types are strings.
    /// </summary>
    public class MaintenanceOrderDocuments : ChildBeans<IDocument>, IDocument
    {
        public MaintenanceOrderDocuments(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_MTR7"; }
        }

        public int U_OperEntry { get { return Get<int>(); } set { Set(value); } }
        public int U_OperDocNum { get { return Get<int>(); } set { Set(value); } }
        public string U_OperType { get { return Get<string>(); } set { Set(value); } }
        public int U_OperLine { get { return Get<int>(); } set { Set(value); } }
        public int U_BaseEntry { get { return Get<int>(); } set { Set(value); } }
        public string U_BaseType { get { return Get<string>(); } set { Set(value); } }
        public int U_BaseLine { get { return Get<int>(); } set { Set(value); } }
        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
        public string U_ItemType { get { return Get<string>(); } set { Set(value); } }
        public int U_ItemLine { get { return Get<int>(); } set { Set(value); } }
        public double U_Quantity { get { return Get<double>(); } set { Set(value); } }
        public string U_WhsCode { get { return Get<string>(); } set { Set(value); } }
        public int U_AdjustEntry { get { return Get<int>(); } set { Set(value); } }
        public string U_AdjustType { get { return Get<string>(); } set { Set(value); } }
        public int U_AdjustLine { get { return Get<int>(); } set { Set(value); } }
        public double U_ResidualQty { get { return Get<double>(); } set { Set(value); } }
        public int U_TimeEntry { get { return Get<int>(); } set { Set(value); } }
    }

    /// <summary>
    /// Route order lines are stored on DORBEFEN_MTR8. Each line repeats many header fields: item,
    /// problem, class and category codes, type, priority, duration and hours per day. Each line
    /// also adds its own start and end points.
    /// </summary>
    public class MaintenanceOrderRouteMaintenanceOrders : ChildBeans<IRouteMaintenanceOrder>, IRouteMaintenanceOrder
    {
        public int U_LineNum { get { return Get<int>("LineId"); } }
        public MaintenanceOrderRouteMaintenanceOrders(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_MTR8"; }
        }

        public int U_Sequence { get { return Get<int>(); } set { Set(value); } }
        public string U_Code { get { return Get<string>(); } set { Set(value); } }
        public string U_MICode { get { return Get<string>(); } set { Set(value); } }
        public string U_MIName { get { return Get<string>(); } set { Set(value); } }
        public string U_ProblemCode { get { return Get<string>(); } set { Set(value); } }
        public string U_MIClassCode { get { return Get<string>(); } set { Set(value); } }
        public string U_MICategoryCode { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_MI { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
        public string U_MODoc { get { return Get<string>(); } set { Set(value); } }
        public string U_MIExclude { get { return Get<string>(); } set { Set(value); } }
        public string U_MODependent { get { return Get<string>(); } set { Set(value); } }
        public string U_JobScope { get { return Get<string>(); } set { Set(value); } }
        public string U_MOType { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_HasAdvRelation { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
        public string U_AdvRelationType { get { return Get<string>(); } set { Set(value); } }
        public string U_MOPriority { get { return Get<string>(); } set { Set(value); } }
        public string U_MOClassCode { get { return Get<string>(); } set { Set(value); } }
        public string U_MOCategoryCode { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// Duration and hours per day use DurationField as on the header. SetDefaultEndDate reads
        /// only the header's values, though, and never fills this line's U_EndDate or U_EndTime.
        /// </summary>
        public TimeSpan U_Duration { get { return Common.DurationField.Get(FieldDictionary); } set { Common.DurationField.Set(FieldDictionary, value); } }
        public TimeSpan U_HoursPerDay { get { return Common.DurationField.Get(FieldDictionary); } set { Common.DurationField.Set(FieldDictionary, value); } }
        /// <summary>
        /// U_Remaining is a string, not a TimeSpan like the durations beside it.
        /// </summary>
        public string U_Remaining { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_Warranty { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_Complete { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
        /// <summary>
        /// Start and end are each a date plus an int time, laid out like the header's scheduled
        /// start and end.
        /// </summary>
        public DateTime U_StartDate { get { return Get<DateTime>(); } set { Set(value); } }
        public int U_StartTime { get { return Get<int>(); } set { Set(value); } }
        public DateTime U_EndDate { get { return Get<DateTime>(); } set { Set(value); } }
        public int U_EndTime { get { return Get<int>(); } set { Set(value); } }
        public double U_Percent { get { return Get<double>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_Dependent { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
        public string U_Source { get { return Get<string>(); } set { Set(value); } }
        public string U_Dependence { get { return Get<string>(); } set { Set(value); } }
        public string U_Branch { get { return Get<string>(); } set { Set(value); } }
        public string U_MO { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_Print { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
    }

    /// <summary>
    /// Route task lines are stored on DORBEFEN_MTR9 and match task lines field for field, except
    /// for the extra int U_MainOrderLineNo.
    /// </summary>
    public class MaintenanceOrderRouteTasks : ChildBeans<IRouteTask>, IRouteTask
    {
        public int U_LineNum { get { return NumberedLineId(); } }
        public MaintenanceOrderRouteTasks(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_MTR9"; }
        }

        public int U_MainOrderLineNo { get { return Get<int>(); } set { Set(value); } }
        public int U_Sequence { get { return Get<int>(); } set { Set(value); } }
        public string U_TaskCode { get { return Get<string>(); } set { Set(value); } }
        public string U_TaskName { get { return Get<string>(); } set { Set(value); } }
        public string U_Trade { get { return Get<string>(); } set { Set(value); } }
        public TimeSpan U_EstimatedDuration { get { return Common.DurationField.Get(FieldDictionary); } set { Common.DurationField.Set(FieldDictionary, value); } }
        public int U_PeopleRequired { get { return Get<int>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_Done { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
    }

    public partial class MaintenanceOrderRouteChecklists : ChildBeans<IRouteChecklist>, IRouteChecklist
    {
        /// <summary>
        /// Route checklist lines are stored on DORBEFEN_MTR10. They use NumberedLineId() like plain
        /// checklist lines, and Validate prunes them by the same empty U_CheckCode rule.
        /// </summary>
        public int U_LineNum { get { return NumberedLineId(); } }
        public MaintenanceOrderRouteChecklists(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_MTR10"; }
        }

        /// <summary>
        /// U_RouteTaskLineNum takes the place of the plain checklist's U_TaskLineNum.
        /// </summary>
        public int U_RouteTaskLineNum { get { return Get<int>(); } set { Set(value); } }
        public int U_Sequence { get { return Get<int>(); } set { Set(value); } }
        public string U_CheckCode { get { return Get<string>(); } set { Set(value); } }
        public string U_CheckScope { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.CheckpointType U_Type { get { return Get<CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.CheckpointType>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_RequiredEntry { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_Done { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
        public string U_MeterType { get { return Get<string>(); } set { Set(value); } }
        public string U_ReadingDocNo { get { return Get<string>(); } set { Set(value); } }
        public string U_Findings { get { return Get<string>(); } set { Set(value); } }
        public string U_MICode { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_FollowUp { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
        public string U_MemoFollowUp { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.FollowUpSource U_SourceFollowUp { get { return Get<CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.FollowUpSource>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// Where plain checklist lines have U_AspectPointId, route checklist lines have U_Aspect
        /// and U_PointType codes with descriptions. UpdateChecklistDataSources reads neither, and
        /// route lines have no DS_UoM or DS_MeterUnit to fill.
        /// </summary>
        public string U_Aspect { get { return Get<string>(); } set { Set(value); } }
        public string U_AspectDescription { get { return Get<string>(); } set { Set(value); } }
        public string U_PointType { get { return Get<string>(); } set { Set(value); } }
        public string U_PointTypeDescription { get { return Get<string>(); } set { Set(value); } }
        public string U_MethodCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Condition { get { return Get<string>(); } set { Set(value); } }
        public string U_TemplateMO { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.MaintenanceOrderStatus U_MainOrderStatus { get { return Get<CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.MaintenanceOrderStatus>(); } set { Set(value); } }
        public string U_MainOrderPriority { get { return Get<string>(); } set { Set(value); } }
        public string U_MainOrderDocument { get { return Get<string>(); } set { Set(value); } }
    }

    /// <summary>
    /// Route material lines are stored on DORBEFEN_MTR11. They add U_MainOrderLineNo and the
    /// material list code, description and class to the material fields, but have no actual
    /// quantity.
    /// </summary>
    public class MaintenanceOrderRouteMaterials : ChildBeans<IRouteMaterial>, IRouteMaterial
    {
        public int U_LineNum { get { return Get<int>("LineId"); } }
        public MaintenanceOrderRouteMaterials(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_MTR11"; }
        }

        public int U_MainOrderLineNo { get { return Get<int>(); } set { Set(value); } }
        public string U_MaterialListCode { get { return Get<string>(); } set { Set(value); } }
        public string U_MaterialListDesc { get { return Get<string>(); } set { Set(value); } }
        public string U_MaterialListClass { get { return Get<string>(); } set { Set(value); } }
        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
        public string U_ItemName { get { return Get<string>(); } set { Set(value); } }
        public string U_RevisionCode { get { return Get<string>(); } set { Set(value); } }
        public string U_MICode { get { return Get<string>(); } set { Set(value); } }
        public string U_MIName { get { return Get<string>(); } set { Set(value); } }
        public string U_SerialNo { get { return Get<string>(); } set { Set(value); } }
        public string U_EquipmentCard { get { return Get<string>(); } set { Set(value); } }
        public double U_Quantity { get { return Get<double>(); } set { Set(value); } }
        public string U_UoM { get { return Get<string>(); } set { Set(value); } }
        public string U_WhsCode { get { return Get<string>(); } set { Set(value); } }
        public string U_IssueType { get { return Get<string>(); } set { Set(value); } }
        public double U_Hours { get { return Get<double>(); } set { Set(value); } }
        public double U_TotalHours { get { return Get<double>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_Safety { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
    }

    /// <summary>
    /// Route tool lines are stored on DORBEFEN_MTR12 and repeat the tool line fields with
    /// U_MainOrderLineNo added.
    /// </summary>
    public class MaintenanceOrderRouteTools : ChildBeans<IRouteTool>, IRouteTool
    {
        public int U_LineNum { get { return Get<int>("LineId"); } }
        public MaintenanceOrderRouteTools(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_MTR12"; }
        }

        public int U_MainOrderLineNo { get { return Get<int>(); } set { Set(value); } }
        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
        public string U_ItemName { get { return Get<string>(); } set { Set(value); } }
        public string U_RevisionCode { get { return Get<string>(); } set { Set(value); } }
        public string U_MICode { get { return Get<string>(); } set { Set(value); } }
        public string U_MIName { get { return Get<string>(); } set { Set(value); } }
        public string U_SerialNo { get { return Get<string>(); } set { Set(value); } }
        public string U_EquipmentCard { get { return Get<string>(); } set { Set(value); } }
        public string U_Description { get { return Get<string>(); } set { Set(value); } }
        public double U_Quantity { get { return Get<double>(); } set { Set(value); } }
        public string U_UoM { get { return Get<string>(); } set { Set(value); } }
        public string U_WhsCode { get { return Get<string>(); } set { Set(value); } }
        public string U_IssueType { get { return Get<string>(); } set { Set(value); } }
        public double U_Hours { get { return Get<double>(); } set { Set(value); } }
        public double U_TotalHours { get { return Get<double>(); } set { Set(value); } }
        public string U_MO { get { return Get<string>(); } set { Set(value); } }
        public TimeSpan U_Duration { get { return Common.DurationField.Get(FieldDictionary); } set { Common.DurationField.Set(FieldDictionary, value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_Safety { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
    }
}

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrder
{
    public partial interface IChecklist
    {
        /// <summary>Entry type (R, D) of the line item's effective meter of U_MeterType; not stored.</summary>
        MeterReading.EntryType DS_EntryType { get; set; }

        /// <summary>The item that physically carries that meter (the effective meter's U_PhysicalMICode); not stored.</summary>
        string DS_PhysicalMICode { get; set; }

        /// <summary>The unit of that meter; not stored.</summary>
        string DS_MeterUnit { get; set; }

        /// <summary>The unit of the line's aspect point on its item; not stored.</summary>
        string DS_UoM { get; set; }
    }

    public partial interface IRouteChecklist
    {
        /// <summary>Entry type (R, D) of the line item's effective meter of U_MeterType; not stored.</summary>
        MeterReading.EntryType DS_EntryType { get; set; }

        /// <summary>The item that physically carries that meter; not stored.</summary>
        string DS_PhysicalMICode { get; set; }
    }

    public partial class MaintenanceOrderChecklists
    {
        /// <summary>
        /// The entry type is held as a per-line string and converted both ways through the
        /// EntryTypeConverter.Convert overloads. When UpdateChecklistDataSources sets it from query
        /// text, the text becomes the enum there and turns back into a string here.
        /// </summary>
        public MeterReading.EntryType DS_EntryType { get { return MeterReading.EntryTypeConverter.Convert(GetLineValue()); } set { SetLineValue(MeterReading.EntryTypeConverter.Convert(value)); } }
        /// <summary>
        /// These line values take no field name, like the header's Get and Set.
        /// UpdateChecklistDataSources fills them, and they change each time it is called again.
        /// </summary>
        public string DS_PhysicalMICode { get { return GetLineValue(); } set { SetLineValue(value); } }
        public string DS_MeterUnit { get { return GetLineValue(); } set { SetLineValue(value); } }
        public string DS_UoM { get { return GetLineValue(); } set { SetLineValue(value); } }
    }

    public partial class MaintenanceOrderRouteChecklists
    {
        /// <summary>
        /// Route checklist lines expose only the entry type and the physical item; the route branch
        /// of UpdateChecklistDataSources sets exactly these two.
        /// </summary>
        public MeterReading.EntryType DS_EntryType { get { return MeterReading.EntryTypeConverter.Convert(GetLineValue()); } set { SetLineValue(MeterReading.EntryTypeConverter.Convert(value)); } }
        public string DS_PhysicalMICode { get { return GetLineValue(); } set { SetLineValue(value); } }
    }

    public partial class MaintenanceOrder
    {
        /// <summary>
        /// Fills the DS_ values of the checklist lines (of the route's checklist lines when
        /// routeChecklists) from the maintainable items they name: the effective meter of the line's
        /// meter type (entry type, unit, physical item) and the unit of its aspect point or aspect.
        /// The current line is kept.
        /// </summary>
        public void UpdateChecklistDataSources(bool routeChecklists = false)
        {
            // The bool parameter shares its name with the routeChecklists field and hides it
            // inside this method, so the route lines are reached through the RouteChecklists
            // property instead.
            if (routeChecklists)
            {
                // The cast holds because RouteChecklists returns the routeChecklists field, a
                // MaintenanceOrderRouteChecklists. The cast gives access to CurrentPos, Count and
                // SetCurrentLine on the collection class.
                var lines = (MaintenanceOrderRouteChecklists)RouteChecklists;
                // The cursor position is saved because the loop moves it to every line in turn.
                int current = lines.CurrentPos;
                for (int line = 0; line < lines.Count; line++)
                {
                    lines.SetCurrentLine(line);
                    // There is one lookup per line, so five route lines mean five lookups. Lines
                    // with an empty item or meter type skip the query and get empty values.
                    string[] meter = GetEffectiveMeter(Token, lines.U_MICode, lines.U_MeterType);
                    // Only the entry type and the physical item are kept for route lines;
                    // meter[1], the unit, is discarded.
                    lines.DS_EntryType = MeterReading.EntryTypeConverter.Convert(meter[0]);
                    lines.DS_PhysicalMICode = meter[2];
                }
                // The saved line is restored only while it is still in range. If it was negative,
                // the cursor stays on the last line visited. With no lines, the loop never ran and
                // nothing moved.
                if (current >= 0 && current < lines.Count)
                    lines.SetCurrentLine(current);
                return;
            }
            // The plain checklist branch runs only when routeChecklists is false, and it fills all
            // four DS_ values on each line.
            var checklistLines = (MaintenanceOrderChecklists)Checklists;
            int currentLine = checklistLines.CurrentPos;
            for (int line = 0; line < checklistLines.Count; line++)
            {
                checklistLines.SetCurrentLine(line);
                // The returned array is indexed by position, in the column order of the query: 0
                // is the entry type, 1 the meter unit and 2 the physical item.
                string[] meter = GetEffectiveMeter(Token, checklistLines.U_MICode, checklistLines.U_MeterType);
                checklistLines.DS_EntryType = MeterReading.EntryTypeConverter.Convert(meter[0]);
                checklistLines.DS_MeterUnit = meter[1];
                checklistLines.DS_PhysicalMICode = meter[2];
                // A second lookup on each line fetches the aspect point unit. Three lines that
                // have item, meter type and aspect point all set cost six queries.
                checklistLines.DS_UoM = GetAspectPointUoM(checklistLines.U_MICode, checklistLines.U_AspectPointId);
            }
            // The same restore rule applies as in the route branch.
            if (currentLine >= 0 && currentLine < checklistLines.Count)
                checklistLines.SetCurrentLine(currentLine);
        }

        /// <summary>Entry type, unit and physical item of the item's effective meter of the type (DORBEFEN_MIT1); the template's lines read it too.</summary>
        internal static string[] GetEffectiveMeter(string token, string miCode, string meterType)
        {
            // Three empty strings are the fallback for blank inputs and for a missing row, so
            // callers can always index 0 to 2.
            var values = new[] { string.Empty, string.Empty, string.Empty };
            if (string.IsNullOrEmpty(miCode) || string.IsNullOrEmpty(meterType))
                return values;
            // The using block disposes the recordset even if the query throws.
            using (var rs = new CTRecordset(token))
            {
                // Item code and meter type are passed as the parameters @p0 and @p1, and the row
                // must match on both Code and U_EMType.
                rs.DoQuery("SELECT \"U_EntryType\", \"U_MeterUnit\", \"U_PhysicalMICode\" FROM \"@DORBEFEN_MIT1\" WHERE \"Code\" = @p0 AND \"U_EMType\" = @p1", miCode, meterType);
                // Only the row the recordset is positioned on after the query is read; if several
                // rows match, the others are ignored.
                if (rs.RecordCount > 0)
                {
                    // Convert.ToString turns a null or DBNull field into an empty string, so a
                    // blank column looks the same as a missing row.
                    values[0] = Convert.ToString(rs.Fields.Item("U_EntryType").Value);
                    values[1] = Convert.ToString(rs.Fields.Item("U_MeterUnit").Value);
                    values[2] = Convert.ToString(rs.Fields.Item("U_PhysicalMICode").Value);
                }
            }
            return values;
        }

        /// <summary>The unit of the item's aspect point (DORBEFEN_MIT6).</summary>
        private string GetAspectPointUoM(string miCode, string aspectPointId)
        {
            // A blank item or aspect point returns an empty unit without running a query.
            if (string.IsNullOrEmpty(miCode) || string.IsNullOrEmpty(aspectPointId))
                return string.Empty;
            // GetEffectiveMeter is static and takes its token as an argument, whereas this
            // instance helper uses the order's own Token.
            using (var rs = new CTRecordset(Token))
            {
                // The row must match on both Code and U_AspectPointId, and only the U_Uom column
                // is read.
                rs.DoQuery("SELECT \"U_Uom\" FROM \"@DORBEFEN_MIT6\" WHERE \"Code\" = @p0 AND \"U_AspectPointId\" = @p1", miCode, aspectPointId);
                // Returning inside the using block still disposes the recordset. No match gives an
                // empty string, as does a null or DBNull unit.
                return rs.RecordCount == 0 ? string.Empty : Convert.ToString(rs.Fields.Item("U_Uom").Value);
            }
        }
    }
}
