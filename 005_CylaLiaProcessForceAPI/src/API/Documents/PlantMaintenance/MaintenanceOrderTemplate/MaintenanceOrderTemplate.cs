/*
 * Implements the maintenance order template as a UDO bean over header table DORBEFEN_OMOT, with
 * ten child collections each bound to its own DORBEFEN_MOT table. The constructor registers every
 * collection with the base bean under the name of its public property. Each typed property then
 * reads or writes a field of the header or of its collection's current line. A child collection is
 * also the cursor for its current line, so code that walks lines moves it with SetCurrentLine and
 * has to put the position back, as UpdateChecklistDataSources does. Before saving, Validate
 * deletes blank grid lines from five of the collections. The checklist classes carry DS_ values,
 * filled per line from the effective meter of the line's item and meter type.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrderTemplate
{
    [UDOObject(ObjectTypes.MaintenanceOrderTemplate, ObjectTypes.MainOrder_Template, ObjectTypes.Document_MaintenanceOrderTemplate, ObjectTypes.ODN_TemplateMO, ObjectTypes.otMaintenanceOrderTemplate, ObjectTypes.PF_MaintenanceOrderTemplate, ObjectTypes.TemplateMaintenanceOrder, ObjectTypes.AssetMaintenanceOrderTemplate, ObjectTypes.DORBEFEN_OTMO, ObjectTypes.UDO_M_MaintenanceOrderTemplate, ObjectTypes.maintenanceOrderTemplates, ObjectTypes.pf_ManufacturingOrderTemplate, ObjectTypes.DORBEFEN_OMOTM, ObjectTypes.PF_MOT_PRJ, ObjectTypes.UDO_F_DORBEFEN_MainOrdTemp_D)]
    public partial class MaintenanceOrderTemplate : UDOBean, IMaintenanceOrderTemplate
    {
        /// <summary>
        /// Concrete child collections, set once in the constructor; the public properties below
        /// return these same objects typed as interfaces, and Validate and
        /// UpdateChecklistDataSources work on them directly.
        /// </summary>
        private readonly MaintenanceOrderTemplateTasks tasks;
        private readonly Checklist checklists;
        private readonly MaintenanceOrderTemplateMaterials materials;
        private readonly MaintenanceOrderTemplateTools tools;
        private readonly MaintenanceOrderTemplateAttachments attachments;
        private readonly MaintenanceOrderTemplateRouteTemplates routeTemplates;
        private readonly MaintenanceOrderTemplateRouteTasks routeTasks;
        private readonly RouteChecklist routeChecklists;
        private readonly RouteMaterial routeMaterials;
        private readonly RouteTool routeTools;

        /// <summary>
        /// The token goes to the base bean and is the same Token later handed to GetEffectiveMeter.
        /// Each child gets this bean as its master and passes through RegisterChild, which returns
        /// it for the readonly field; the name given matches the property that exposes it.
        /// </summary>
        public MaintenanceOrderTemplate(string token) : base(token)
        {
            tasks = RegisterChild(new MaintenanceOrderTemplateTasks(this), "Tasks");
            checklists = RegisterChild(new Checklist(this), "Checklists");
            materials = RegisterChild(new MaintenanceOrderTemplateMaterials(this), "Materials");
            tools = RegisterChild(new MaintenanceOrderTemplateTools(this), "Tools");
            attachments = RegisterChild(new MaintenanceOrderTemplateAttachments(this), "Attachments");
            routeTemplates = RegisterChild(new MaintenanceOrderTemplateRouteTemplates(this), "RouteTemplates");
            routeTasks = RegisterChild(new MaintenanceOrderTemplateRouteTasks(this), "RouteTasks");
            routeChecklists = RegisterChild(new RouteChecklist(this), "RouteChecklists");
            routeMaterials = RegisterChild(new RouteMaterial(this), "RouteMaterials");
            routeTools = RegisterChild(new RouteTool(this), "RouteTools");
        }

        /// <summary>
        /// A checklist, route task or route checklist line without its code and a route material or tool line without
        /// its item (the lines the screen's grids keep to enter one in) are not saved.
        /// </summary>
        protected override bool Validate()
        {
            // Each call deletes, from one collection, the lines whose key field is null or empty.
            // Tasks, Materials, Tools, Attachments and RouteTemplates are not filtered, and the
            // method returns true whatever the lines hold.
            DropEmpty(checklists, p => p.U_CheckCode);
            DropEmpty(routeTasks, p => p.U_TaskCode);
            DropEmpty(routeChecklists, p => p.U_CheckCode);
            DropEmpty(routeMaterials, p => p.U_ItemCode);
            DropEmpty(routeTools, p => p.U_ItemCode);
            return true;
        }

        /// <summary>
        /// Removes lines whose key is null or empty, reading each line from Childs rather than
        /// through the cursor, so checking a line does not move the current line. The cast through
        /// object lets the element be converted to T whatever Childs declares as its element type.
        /// </summary>
        private static void DropEmpty<T>(ChildBeans<T> lines, Func<T, string> key) where T : class
        {
            // Walks from the last line to the first so that deleting at i only shifts lines
            // already checked. Example: three lines whose positions 0 and 1 have empty keys: i=2
            // is kept, i=1 is deleted, then i=0 is deleted, leaving the original last line at
            // position 0. A forward walk would skip the line that slides into a deleted slot.
            for (int i = lines.Count - 1; i >= 0; i--)
                if (string.IsNullOrEmpty(key((T)(object)lines.Childs[i])))
                    lines.DelRowAtPos(i);
        }

        /// <summary>
        /// Object code identifying this UDO to the base bean; TableName below names its header
        /// table.
        /// </summary>
        public override string UDOCode
        {
            get { return "DORBEFEN_MainOrdTmp"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OMOT"; }
        }

        /// <summary>
        /// Header fields: each accessor reads or writes the header value through the base bean's
        /// typed Get and Set, with no checks of its own.
        /// </summary>
        public int DocEntry { get { return Get<int>(); } set { Set(value); } }
        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_ProblemCode { get { return Get<string>(); } set { Set(value); } }
        public string U_MIClassCode { get { return Get<string>(); } set { Set(value); } }
        public string U_MICategoryCode { get { return Get<string>(); } set { Set(value); } }
        public string U_MICode { get { return Get<string>(); } set { Set(value); } }
        public string U_MIName { get { return Get<string>(); } set { Set(value); } }
        public string U_MIDefaultsMO { get { return Get<string>(); } set { Set(value); } }
        public string U_MIExclude { get { return Get<string>(); } set { Set(value); } }
        public string U_JobScope { get { return Get<string>(); } set { Set(value); } }
        public string U_MOClassCode { get { return Get<string>(); } set { Set(value); } }
        public string U_MOCategoryCode { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_MODependent { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
        public string U_MOType { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// Durations go through Common.DurationField with the bean's FieldDictionary instead of
        /// Get&lt;TimeSpan&gt;, so the value is converted on every read and write; U_HoursPerDay
        /// uses the same path.
        /// </summary>
        public TimeSpan U_Duration { get { return Common.DurationField.Get(FieldDictionary); } set { Common.DurationField.Set(FieldDictionary, value); } }
        public TimeSpan U_HoursPerDay { get { return Common.DurationField.Get(FieldDictionary); } set { Common.DurationField.Set(FieldDictionary, value); } }
        /// <summary>
        /// Status is read and written as the typed enumeration, not as its text.
        /// </summary>
        public CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.MaintenanceOrderStatus U_MOStatus { get { return Get<CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.MaintenanceOrderStatus>(); } set { Set(value); } }
        public string U_MOPriority { get { return Get<string>(); } set { Set(value); } }
        public string U_MaterialListCode { get { return Get<string>(); } set { Set(value); } }
        public string U_MaterialListName { get { return Get<string>(); } set { Set(value); } }
        public string U_MaterialListClass { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }

        /// <summary>
        /// Returns the readonly field, so every caller gets the same collection and shares its
        /// current line; moving the cursor through one reference moves it for all.
        /// </summary>
        public IMaintenanceOrderTemplateTasks Tasks
        {
            get { return tasks; }
        }

        /// <summary>
        /// The same instance that Validate filters and UpdateChecklistDataSources walks.
        /// </summary>
        public IMaintenanceOrderTemplateChecklists Checklists
        {
            get { return checklists; }
        }

        public IMaintenanceOrderTemplateMaterials Materials
        {
            get { return materials; }
        }

        public IMaintenanceOrderTemplateTools Tools
        {
            get { return tools; }
        }

        public IMaintenanceOrderTemplateAttachments Attachments
        {
            get { return attachments; }
        }

        public IMaintenanceOrderTemplateRouteTemplates RouteTemplates
        {
            get { return routeTemplates; }
        }

        public IMaintenanceOrderTemplateRouteTasks RouteTasks
        {
            get { return routeTasks; }
        }

        /// <summary>
        /// The same instance UpdateChecklistDataSources walks when called with true.
        /// </summary>
        public IMaintenanceOrderTemplateRouteChecklists RouteChecklists
        {
            get { return routeChecklists; }
        }

        public IMaintenanceOrderTemplateRouteMaterials RouteMaterials
        {
            get { return routeMaterials; }
        }

        public IMaintenanceOrderTemplateRouteTools RouteTools
        {
            get { return routeTools; }
        }
    }

    /// <summary>
    /// Task lines in DORBEFEN_MOT1; the object itself stands for the current line, and its field
    /// accessors act on that line.
    /// </summary>
    public class MaintenanceOrderTemplateTasks : ChildBeans<IMaintenanceOrderTemplateTasks>, IMaintenanceOrderTemplateTasks
    {
        /// <summary>
        /// Reads the LineId field by explicit name because the property's own name is not the
        /// column; with no setter, the line number cannot be changed through this API.
        /// </summary>
        public int U_LineNum { get { return Get<int>("LineId"); } }
        public MaintenanceOrderTemplateTasks(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_MOT1"; }
        }

        public int U_Sequence { get { return Get<int>(); } set { Set(value); } }
        public string U_TaskCode { get { return Get<string>(); } set { Set(value); } }
        public string U_TaskName { get { return Get<string>(); } set { Set(value); } }
        public string U_Trade { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// The estimated duration is converted through Common.DurationField on the current line's
        /// FieldDictionary, like the header durations.
        /// </summary>
        public TimeSpan U_EstimatedDuration { get { return Common.DurationField.Get(FieldDictionary); } set { Common.DurationField.Set(FieldDictionary, value); } }
        public int U_PeopleRequired { get { return Get<int>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_Done { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
    }

    public partial class Checklist : ChildBeans<IMaintenanceOrderTemplateChecklists>, IMaintenanceOrderTemplateChecklists
    {
        /// <summary>
        /// LineId is read by explicit name, read only, as on the task lines.
        /// </summary>
        public int U_LineNum { get { return Get<int>("LineId"); } }
        public Checklist(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_MOT2"; }
        }

        /// <summary>
        /// Fields act on the current line only; to set a value on another line, move the cursor
        /// first with SetCurrentLine.
        /// </summary>
        public int U_TaskLineNum { get { return Get<int>(); } set { Set(value); } }
        public int U_Sequence { get { return Get<int>(); } set { Set(value); } }
        /// <summary>
        /// Validate's key for this collection: a null or empty value gets the line deleted before
        /// saving.
        /// </summary>
        public string U_CheckCode { get { return Get<string>(); } set { Set(value); } }
        public string U_CheckScope { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.CheckpointType U_Type { get { return Get<CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.CheckpointType>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_RequiredEntry { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_Done { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
        /// <summary>
        /// This and U_MICode below are the two values GetEffectiveMeter receives for this line in
        /// UpdateChecklistDataSources.
        /// </summary>
        public string U_MeterType { get { return Get<string>(); } set { Set(value); } }
        public string U_ReadingDocNo { get { return Get<string>(); } set { Set(value); } }
        public string U_Findings { get { return Get<string>(); } set { Set(value); } }
        public string U_MICode { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_FollowUp { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
        public string U_MemoFollowUp { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.FollowUpSource U_SourceFollowUp { get { return Get<CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.FollowUpSource>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        public string U_AspectPointId { get { return Get<string>(); } set { Set(value); } }
        public string U_AspectPointDescription { get { return Get<string>(); } set { Set(value); } }
        public string U_MethodCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Condition { get { return Get<string>(); } set { Set(value); } }
        public double U_EMReading { get { return Get<double>(); } set { Set(value); } }
        public string U_MRStatus { get { return Get<string>(); } set { Set(value); } }
        public string U_InspectionDocNo { get { return Get<string>(); } set { Set(value); } }
        public double U_InspectionValue { get { return Get<double>(); } set { Set(value); } }
        public string U_InspStatus { get { return Get<string>(); } set { Set(value); } }
        public string U_TemplateMO { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.MaintenanceOrderStatus U_MainOrderStatus { get { return Get<CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.MaintenanceOrderStatus>(); } set { Set(value); } }
        public string U_MainOrderPriority { get { return Get<string>(); } set { Set(value); } }
        public string U_Aspect { get { return Get<string>(); } set { Set(value); } }
        public string U_AspectDescription { get { return Get<string>(); } set { Set(value); } }
        public string U_PointType { get { return Get<string>(); } set { Set(value); } }
        public string U_PointTypeDescription { get { return Get<string>(); } set { Set(value); } }
        public string U_MainOrderDocument { get { return Get<string>(); } set { Set(value); } }
        public string U_ConfidenceRating { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_Completed { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
    }

    /// <summary>
    /// Materials collection in DORBEFEN_MOT3; it has no U_LineNum and no key used by Validate, so
    /// every line, blank or not, is kept.
    /// </summary>
    public class MaintenanceOrderTemplateMaterials : ChildBeans<IMaintenanceOrderTemplateMaterials>, IMaintenanceOrderTemplateMaterials
    {
        public MaintenanceOrderTemplateMaterials(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_MOT3"; }
        }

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
    /// Tools collection in DORBEFEN_MOT4; like materials, its lines are never filtered on
    /// validation.
    /// </summary>
    public class MaintenanceOrderTemplateTools : ChildBeans<IMaintenanceOrderTemplateTools>, IMaintenanceOrderTemplateTools
    {
        public MaintenanceOrderTemplateTools(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_MOT4"; }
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
        /// The tool line's duration is converted through Common.DurationField rather than read as a
        /// plain typed field.
        /// </summary>
        public TimeSpan U_Duration { get { return Common.DurationField.Get(FieldDictionary); } set { Common.DurationField.Set(FieldDictionary, value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_Safety { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
    }

    /// <summary>
    /// Attachment lines in DORBEFEN_MOT5, with no line number exposed and no filtering on
    /// validation.
    /// </summary>
    public class MaintenanceOrderTemplateAttachments : ChildBeans<IMaintenanceOrderTemplateAttachments>, IMaintenanceOrderTemplateAttachments
    {
        public MaintenanceOrderTemplateAttachments(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_MOT5"; }
        }

        public string U_Path { get { return Get<string>(); } set { Set(value); } }
        public string U_FileName { get { return Get<string>(); } set { Set(value); } }
        public DateTime U_AttDate { get { return Get<DateTime>(); } set { Set(value); } }
    }

    /// <summary>
    /// Route template lines in DORBEFEN_MOT6; they expose LineId as U_LineNum but are not filtered
    /// on validation.
    /// </summary>
    public class MaintenanceOrderTemplateRouteTemplates : ChildBeans<IMaintenanceOrderTemplateRouteTemplates>, IMaintenanceOrderTemplateRouteTemplates
    {
        public int U_LineNum { get { return Get<int>("LineId"); } }
        public MaintenanceOrderTemplateRouteTemplates(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_MOT6"; }
        }

        public int U_Sequence { get { return Get<int>(); } set { Set(value); } }
        public string U_TemplateCode { get { return Get<string>(); } set { Set(value); } }
        public string U_JobScope { get { return Get<string>(); } set { Set(value); } }
        public string U_MOType { get { return Get<string>(); } set { Set(value); } }
        public string U_MICode { get { return Get<string>(); } set { Set(value); } }
        public string U_MIName { get { return Get<string>(); } set { Set(value); } }
        public string U_ProblemCode { get { return Get<string>(); } set { Set(value); } }
        public string U_MIClassCode { get { return Get<string>(); } set { Set(value); } }
        public string U_MICategoryCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Description { get { return Get<string>(); } set { Set(value); } }
        public string U_MIExclude { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_Dependent { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_HasAdvRelation { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
        public string U_AdvRelationType { get { return Get<string>(); } set { Set(value); } }
        public TimeSpan U_Duration { get { return Common.DurationField.Get(FieldDictionary); } set { Common.DurationField.Set(FieldDictionary, value); } }
        public TimeSpan U_HoursPerDay { get { return Common.DurationField.Get(FieldDictionary); } set { Common.DurationField.Set(FieldDictionary, value); } }
        public string U_MOPriority { get { return Get<string>(); } set { Set(value); } }
        public string U_MOClassCode { get { return Get<string>(); } set { Set(value); } }
        public string U_MOCategoryCode { get { return Get<string>(); } set { Set(value); } }
        public string U_ParentMO { get { return Get<string>(); } set { Set(value); } }
    }

    /// <summary>
    /// Route task lines in DORBEFEN_MOT7; Validate deletes those without a task code.
    /// </summary>
    public class MaintenanceOrderTemplateRouteTasks : ChildBeans<IMaintenanceOrderTemplateRouteTasks>, IMaintenanceOrderTemplateRouteTasks
    {
        public int U_LineNum { get { return Get<int>("LineId"); } }
        public MaintenanceOrderTemplateRouteTasks(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_MOT7"; }
        }

        public int U_Sequence { get { return Get<int>(); } set { Set(value); } }
        public int U_TemplateLineNo { get { return Get<int>(); } set { Set(value); } }
        /// <summary>
        /// Validate's key for route tasks: a null or empty value drops the line.
        /// </summary>
        public string U_TaskCode { get { return Get<string>(); } set { Set(value); } }
        public string U_TaskName { get { return Get<string>(); } set { Set(value); } }
        public string U_Trade { get { return Get<string>(); } set { Set(value); } }
        public TimeSpan U_EstimatedDuration { get { return Common.DurationField.Get(FieldDictionary); } set { Common.DurationField.Set(FieldDictionary, value); } }
        public int U_PeopleRequired { get { return Get<int>(); } set { Set(value); } }
    }

    public partial class RouteChecklist : ChildBeans<IMaintenanceOrderTemplateRouteChecklists>, IMaintenanceOrderTemplateRouteChecklists
    {
        /// <summary>
        /// LineId is read by explicit name and has no setter, as on the other line types.
        /// </summary>
        public int U_LineNum { get { return Get<int>("LineId"); } }
        public RouteChecklist(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_MOT8"; }
        }

        public int U_Sequence { get { return Get<int>(); } set { Set(value); } }
        public int U_RouteTaskLineNum { get { return Get<int>(); } set { Set(value); } }
        /// <summary>
        /// Validate's key for route checklists: a null or empty value drops the line.
        /// </summary>
        public string U_CheckCode { get { return Get<string>(); } set { Set(value); } }
        public string U_CheckScope { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.CheckpointType U_Type { get { return Get<CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.CheckpointType>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_RequiredEntry { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_Done { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
        /// <summary>
        /// Input, with U_MICode below, to GetEffectiveMeter when UpdateChecklistDataSources runs
        /// for route lines.
        /// </summary>
        public string U_MeterType { get { return Get<string>(); } set { Set(value); } }
        public string U_Findings { get { return Get<string>(); } set { Set(value); } }
        public string U_MICode { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_FollowUp { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
        public string U_MemoFollowUp { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.FollowUpSource U_SourceFollowUp { get { return Get<CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.FollowUpSource>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        public string U_Aspect { get { return Get<string>(); } set { Set(value); } }
        public string U_AspectDescription { get { return Get<string>(); } set { Set(value); } }
        public string U_PointType { get { return Get<string>(); } set { Set(value); } }
        public string U_PointTypeDescription { get { return Get<string>(); } set { Set(value); } }
        public string U_TemplateMO { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.MaintenanceOrderStatus U_MainOrderStatus { get { return Get<CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.MaintenanceOrderStatus>(); } set { Set(value); } }
        public string U_MainOrderPriority { get { return Get<string>(); } set { Set(value); } }
    }

    /// <summary>
    /// Route material lines in DORBEFEN_MOT9; Validate deletes those without an item code.
    /// </summary>
    public class RouteMaterial : ChildBeans<IMaintenanceOrderTemplateRouteMaterials>, IMaintenanceOrderTemplateRouteMaterials
    {
        public int U_LineNum { get { return Get<int>("LineId"); } }
        public RouteMaterial(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_MOT9"; }
        }

        public int U_TemplateLineNo { get { return Get<int>(); } set { Set(value); } }
        public string U_MaterialListCode { get { return Get<string>(); } set { Set(value); } }
        public string U_MaterialListDesc { get { return Get<string>(); } set { Set(value); } }
        public string U_MaterialListClass { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// Validate's key for route materials: a null or empty value drops the line.
        /// </summary>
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
    /// Route tool lines in DORBEFEN_MOT10; Validate deletes those without an item code.
    /// </summary>
    public class RouteTool : ChildBeans<IMaintenanceOrderTemplateRouteTools>, IMaintenanceOrderTemplateRouteTools
    {
        public int U_LineNum { get { return Get<int>("LineId"); } }
        public RouteTool(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_MOT10"; }
        }

        public int U_TemplateLineNo { get { return Get<int>(); } set { Set(value); } }
        /// <summary>
        /// Validate's key for route tools: a null or empty value drops the line.
        /// </summary>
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

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrderTemplate
{
    public partial interface IMaintenanceOrderTemplateChecklists
    {
        /// <summary>Entry type (R, D) of the line item's effective meter of U_MeterType; not stored.</summary>
        MeterReading.EntryType DS_EntryType { get; set; }

        /// <summary>The item that physically carries that meter (the effective meter's U_PhysicalMICode); not stored.</summary>
        string DS_PhysicalMICode { get; set; }
    }

    public partial interface IMaintenanceOrderTemplateRouteChecklists
    {
        /// <summary>Entry type (R, D) of the line item's effective meter of U_MeterType; not stored.</summary>
        MeterReading.EntryType DS_EntryType { get; set; }

        /// <summary>The item that physically carries that meter; not stored.</summary>
        string DS_PhysicalMICode { get; set; }
    }

    public partial class Checklist
    {
        /// <summary>
        /// Kept as text through GetLineValue and SetLineValue, with EntryTypeConverter turning it
        /// into and out of the enumeration on each access; UpdateChecklistDataSources sets it for
        /// every line.
        /// </summary>
        public MeterReading.EntryType DS_EntryType { get { return MeterReading.EntryTypeConverter.Convert(GetLineValue()); } set { SetLineValue(MeterReading.EntryTypeConverter.Convert(value)); } }
        /// <summary>
        /// Plain text per line, written by UpdateChecklistDataSources from element 2 of the
        /// effective meter array.
        /// </summary>
        public string DS_PhysicalMICode { get { return GetLineValue(); } set { SetLineValue(value); } }
    }

    public partial class RouteChecklist
    {
        /// <summary>
        /// Same text-backed conversion as on Checklist, filled by UpdateChecklistDataSources(true).
        /// </summary>
        public MeterReading.EntryType DS_EntryType { get { return MeterReading.EntryTypeConverter.Convert(GetLineValue()); } set { SetLineValue(MeterReading.EntryTypeConverter.Convert(value)); } }
        /// <summary>
        /// Per-line text written from element 2 of the effective meter array by the route branch of
        /// UpdateChecklistDataSources.
        /// </summary>
        public string DS_PhysicalMICode { get { return GetLineValue(); } set { SetLineValue(value); } }
    }

    public partial class MaintenanceOrderTemplate
    {
        /// <summary>
        /// Fills the DS_ values of the checklist lines (of the route's checklist lines when
        /// routeChecklists) from the effective meter of the line's meter type on the line's
        /// maintainable item (entry type, physical item). The current line is kept.
        /// </summary>
        public void UpdateChecklistDataSources(bool routeChecklists = false)
        {
            // Only one collection is updated per call: true handles the route checklist lines and
            // returns early, false handles the template's own checklist lines, so a caller needing
            // both calls it twice.
            if (routeChecklists)
            {
                // Saved so the caller's current line can be restored after the loop has moved the
                // cursor.
                int currentRoute = this.routeChecklists.CurrentPos;
                for (int line = 0; line < this.routeChecklists.Count; line++)
                {
                    // Moving the cursor is what makes U_MICode, U_MeterType and the DS_ setters
                    // below act on this line.
                    this.routeChecklists.SetCurrentLine(line);
                    // One lookup per line with the bean's Token; element 0 is the entry type text
                    // and element 2 the physical item code, while element 1 is not read here.
                    string[] meter = MaintenanceOrder.MaintenanceOrder.GetEffectiveMeter(Token, this.routeChecklists.U_MICode, this.routeChecklists.U_MeterType);
                    // The text is turned into the enumeration here, and the DS_EntryType setter
                    // turns it back into text for storage on the line.
                    this.routeChecklists.DS_EntryType = MeterReading.EntryTypeConverter.Convert(meter[0]);
                    this.routeChecklists.DS_PhysicalMICode = meter[2];
                }
                if (currentRoute >= 0 && currentRoute < this.routeChecklists.Count)
                    this.routeChecklists.SetCurrentLine(currentRoute);
                // Ends here so the plain checklist lines are left untouched on the route call.
                return;
            }
            // Same walk for the template's own checklist lines, saving the current position first.
            int current = checklists.CurrentPos;
            for (int line = 0; line < checklists.Count; line++)
            {
                checklists.SetCurrentLine(line);
                // One lookup per line from the line's item and meter type; elements 0 and 2 are
                // used as in the route branch.
                string[] meter = MaintenanceOrder.MaintenanceOrder.GetEffectiveMeter(Token, checklists.U_MICode, checklists.U_MeterType);
                checklists.DS_EntryType = MeterReading.EntryTypeConverter.Convert(meter[0]);
                checklists.DS_PhysicalMICode = meter[2];
            }
            // Restored only when the saved position is inside the collection; otherwise the cursor
            // stays on the last line visited.
            if (current >= 0 && current < checklists.Count)
                checklists.SetCurrentLine(current);
        }
    }
}
