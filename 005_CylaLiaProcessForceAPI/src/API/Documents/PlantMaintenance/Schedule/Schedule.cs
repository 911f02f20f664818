/*
 * Maps a PM schedule document onto its header table and eleven child tables, and holds the date,
 * meter and check rules that the schedule screen and the order generator apply to serviced item
 * lines. Schedule owns one child collection per table, created and registered in its constructor.
 * Each collection's field properties read and write its current row. On a serviced item line, the
 * required moment is the starting moment plus one frequency and the trigger moment is the required
 * moment less the warning, both worked out through AddPeriod; the meter values follow the same
 * pattern with plain arithmetic. The check methods throw ArgumentException on negative or
 * inconsistent frequency and meter settings, and the header and line versions share the same
 * static helpers.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Task;
using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.Schedule
{
    [UDOObject(ObjectTypes.Schedule, ObjectTypes.MP_Schedule, ObjectTypes.otMaintenanceSchedule, ObjectTypes.PMSchedule, ObjectTypes.PF_PMSchedule, ObjectTypes.PFM_ScheduleSetup, ObjectTypes.PlantMaintenanceSchedule, ObjectTypes.pf_PMSchedule, ObjectTypes.UDO_F_PMSchedule_D, ObjectTypes.DORBEFEN_PMSchedule, ObjectTypes.UDO_BasedPreventiveMaintenanceSchedule)]
    public partial class Schedule : UDOBean, ISchedule
    {
        /// <summary>
        /// The fields keep the concrete collection types so the class itself can call Add and set
        /// rows, as CreateChecklistFromTaskTemplate does on checklists. The public properties hand
        /// out the same objects through their interfaces.
        /// </summary>
        private readonly ScheduleServicedMIs servicedMIs;
        private readonly ScheduleTasks tasks;
        private readonly ScheduleChecklists checklists;
        private readonly ScheduleRouteTemplates routeTemplates;
        private readonly ScheduleRouteTasks routeTasks;
        private readonly ScheduleRouteChecklists routeChecklists;
        private readonly ScheduleRouteMaterials routeMaterials;
        private readonly ScheduleRouteTools routeTools;
        private readonly ScheduleMaterials materials;
        private readonly ScheduleTools tools;
        private readonly ScheduleAttachments attachments;

        /// <summary>
        /// Every child collection is built around this bean and registered under its own name in
        /// the constructor, so all eleven exist before any load or add.
        /// </summary>
        public Schedule(string token) : base(token)
        {
            servicedMIs = RegisterChild(new ScheduleServicedMIs(this), "ServicedMIs");
            tasks = RegisterChild(new ScheduleTasks(this), "Tasks");
            checklists = RegisterChild(new ScheduleChecklists(this), "Checklists");
            routeTemplates = RegisterChild(new ScheduleRouteTemplates(this), "RouteTemplates");
            routeTasks = RegisterChild(new ScheduleRouteTasks(this), "RouteTasks");
            routeChecklists = RegisterChild(new ScheduleRouteChecklists(this), "RouteChecklists");
            routeMaterials = RegisterChild(new ScheduleRouteMaterials(this), "RouteMaterials");
            routeTools = RegisterChild(new ScheduleRouteTools(this), "RouteTools");
            materials = RegisterChild(new ScheduleMaterials(this), "Materials");
            tools = RegisterChild(new ScheduleTools(this), "Tools");
            attachments = RegisterChild(new ScheduleAttachments(this), "Attachments");
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_PMSchedule"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OPMS"; }
        }

        /// <summary>
        /// Code is the key the generator passes to GetByKey, and it is copied onto each generated
        /// order as U_PMSchedule.
        /// </summary>
        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_PMType { get { return Get<string>(); } set { Set(value); } }
        public string U_PMClassCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Supervisor { get { return Get<string>(); } set { Set(value); } }
        public DateTime U_DeactivatedDate { get { return Get<DateTime>(); } set { Set(value); } }
        /// <summary>
        /// A value of "Y" makes the generator skip the whole schedule with a warning.
        /// </summary>
        public string U_OutOfService { get { return Get<string>(); } set { Set(value); } }
        public string U_TimeBased { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_MeterBased { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
        public string U_Extluding { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// The header frequency and warning are checked by CheckFrequencyWarningConstraints through
        /// the same helper the lines use.
        /// </summary>
        public int U_PerformEvery { get { return Get<int>(); } set { Set(value); } }
        public string U_PerformEveryType { get { return Get<string>(); } set { Set(value); } }
        public int U_FreqWarning { get { return Get<int>(); } set { Set(value); } }
        public string U_FreqWarningType { get { return Get<string>(); } set { Set(value); } }
        public double U_StartingValue { get { return Get<double>(); } set { Set(value); } }
        public double U_MeterInterval { get { return Get<double>(); } set { Set(value); } }
        public double U_MeterWarning { get { return Get<double>(); } set { Set(value); } }
        public string U_MeterUnit { get { return Get<string>(); } set { Set(value); } }
        public string U_PMScope { get { return Get<string>(); } set { Set(value); } }
        public string U_MIClassCode { get { return Get<string>(); } set { Set(value); } }
        public string U_MICategoryCode { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// When connected items are not requested, the generator only handles lines whose U_MICode
        /// equals this one.
        /// </summary>
        public string U_MICode { get { return Get<string>(); } set { Set(value); } }
        public string U_MIName { get { return Get<string>(); } set { Set(value); } }
        public string U_MeterType { get { return Get<string>(); } set { Set(value); } }
        public string U_MOTemplate { get { return Get<string>(); } set { Set(value); } }
        public string U_MOClassCode { get { return Get<string>(); } set { Set(value); } }
        public string U_MOCategoryCode { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// The three material list fields are copied onto every order generated from this schedule.
        /// </summary>
        public string U_MaterialListCode { get { return Get<string>(); } set { Set(value); } }
        public string U_MaterialListName { get { return Get<string>(); } set { Set(value); } }
        public string U_MaterialListClass { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// Stored as YesNoType here, while the generator filters the column by the strings "Y" and
        /// "N".
        /// </summary>
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_ManualTrigger { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }

        /// <summary>
        /// Each getter returns the instance made in the constructor, so every caller shares the
        /// same collection and its current line; the generator relies on this when it re-reads
        /// ServicedMIs on every pass.
        /// </summary>
        public IScheduleServicedMIs ServicedMIs
        {
            get { return servicedMIs; }
        }

        public IScheduleTasks Tasks
        {
            get { return tasks; }
        }

        public IScheduleChecklists Checklists
        {
            get { return checklists; }
        }

        public IScheduleRouteTemplates RouteTemplates
        {
            get { return routeTemplates; }
        }

        public IScheduleRouteTasks RouteTasks
        {
            get { return routeTasks; }
        }

        public IScheduleRouteChecklists RouteChecklists
        {
            get { return routeChecklists; }
        }

        public IScheduleRouteMaterials RouteMaterials
        {
            get { return routeMaterials; }
        }

        public IScheduleRouteTools RouteTools
        {
            get { return routeTools; }
        }

        public IScheduleMaterials Materials
        {
            get { return materials; }
        }

        public IScheduleTools Tools
        {
            get { return tools; }
        }

        public IScheduleAttachments Attachments
        {
            get { return attachments; }
        }
    }

    public partial class ScheduleServicedMIs : ChildBeans<IScheduleServicedMIs>, IScheduleServicedMIs
    {
        public ScheduleServicedMIs(UDOBean masterBean) : base(masterBean)
        {
        }

        /// <summary>
        /// One row per serviced item line. These rows carry each line's own frequency, meter
        /// settings and order defaults, which the generator uses instead of the header's.
        /// </summary>
        public override string TableName
        {
            get { return "DORBEFEN_PMS1"; }
        }

        public string U_LineCode { get { return Get<string>(); } set { Set(value); } }
        public string U_PMType { get { return Get<string>(); } set { Set(value); } }
        public string U_MICode { get { return Get<string>(); } set { Set(value); } }
        public string U_Description { get { return Get<string>(); } set { Set(value); } }
        public string U_MIClassCode { get { return Get<string>(); } set { Set(value); } }
        public string U_MICategoryCode { get { return Get<string>(); } set { Set(value); } }
        public string U_EMType { get { return Get<string>(); } set { Set(value); } }
        public string U_MeterUnit { get { return Get<string>(); } set { Set(value); } }
        public string U_MOTemplate { get { return Get<string>(); } set { Set(value); } }
        public string U_MOClassCode { get { return Get<string>(); } set { Set(value); } }
        public string U_MOCategoryCode { get { return Get<string>(); } set { Set(value); } }
        public string U_MOType { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.MaintenanceOrderStatus U_MOStatus { get { return Get<CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.MaintenanceOrderStatus>(); } set { Set(value); } }
        public string U_MOPriority { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// Durations go through DurationField over the field dictionary instead of the plain Get
        /// and Set.
        /// </summary>
        public TimeSpan U_MODuration { get { return Common.DurationField.Get(FieldDictionary); } set { Common.DurationField.Set(FieldDictionary, value); } }
        public TimeSpan U_HoursPerDay { get { return Common.DurationField.Get(FieldDictionary); } set { Common.DurationField.Set(FieldDictionary, value); } }
        public string U_TimeBased { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// The required moment is split in two: the date part of U_RequiredDate joined with the
        /// time of day of U_RequiredTime. The date part of U_RequiredTime is never read in this
        /// file.
        /// </summary>
        public DateTime U_RequiredDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_RequiredTime { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_StartingDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_StartingTime { get { return Get<DateTime>(); } set { Set(value); } }
        public int U_PerformEvery { get { return Get<int>(); } set { Set(value); } }
        public string U_PerformEveryType { get { return Get<string>(); } set { Set(value); } }
        public int U_FreqWarning { get { return Get<int>(); } set { Set(value); } }
        public string U_FreqWarningType { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_MeterBased { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
        public string U_Extluding { get { return Get<string>(); } set { Set(value); } }
        public double U_StartingValue { get { return Get<double>(); } set { Set(value); } }
        public double U_RequiredMeterValue { get { return Get<double>(); } set { Set(value); } }
        public double U_CurrentTriggerValue { get { return Get<double>(); } set { Set(value); } }
        public int U_MeterReading { get { return Get<int>(); } set { Set(value); } }
        public int U_LastServiceEndMeterReading { get { return Get<int>(); } set { Set(value); } }
        public double U_MeterInterval { get { return Get<double>(); } set { Set(value); } }
        public double U_MeterWarning { get { return Get<double>(); } set { Set(value); } }
        public string U_AssignedTo { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// 0 means no order has been recorded. The generator writes the added order's DocEntry here
        /// and tests it for overlap.
        /// </summary>
        public int U_LastMODocEntry { get { return Get<int>(); } set { Set(value); } }
        public DateTime U_DeactivatedDate { get { return Get<DateTime>(); } set { Set(value); } }
        /// <summary>
        /// "Y" makes the generator skip this line without a warning.
        /// </summary>
        public string U_OutOfService { get { return Get<string>(); } set { Set(value); } }
    }

    public class ScheduleTasks : ChildBeans<IScheduleTasks>, IScheduleTasks
    {
        /// <summary>
        /// A read-only view of the row's LineId. The generator keeps these ids to map checklist
        /// rows to order task sequences.
        /// </summary>
        public int U_LineNum { get { return Get<int>("LineId"); } }
        public ScheduleTasks(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_PMS2"; }
        }

        public string U_TaskCode { get { return Get<string>(); } set { Set(value); } }
        public string U_TaskName { get { return Get<string>(); } set { Set(value); } }
        public string U_Trade { get { return Get<string>(); } set { Set(value); } }
        public TimeSpan U_EstimatedDuration { get { return Common.DurationField.Get(FieldDictionary); } set { Common.DurationField.Set(FieldDictionary, value); } }
        public int U_PeopleRequired { get { return Get<int>(); } set { Set(value); } }
    }

    public class ScheduleChecklists : ChildBeans<IScheduleChecklists>, IScheduleChecklists
    {
        public ScheduleChecklists(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_PMS3"; }
        }

        /// <summary>
        /// Holds a schedule task's LineId. CreateChecklistFromTaskTemplate sets it from its
        /// taskLineNum argument, and the generator looks it up among the task LineIds.
        /// </summary>
        public int U_TaskLineNum { get { return Get<int>(); } set { Set(value); } }
        public int U_Sequence { get { return Get<int>(); } set { Set(value); } }
        public string U_CheckCode { get { return Get<string>(); } set { Set(value); } }
        public string U_CheckScope { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.CheckpointType U_Type { get { return Get<CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.CheckpointType>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_RequiredEntry { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_Done { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
        public string U_MeterType { get { return Get<string>(); } set { Set(value); } }
        public string U_Findings { get { return Get<string>(); } set { Set(value); } }
        public string U_MICode { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_FollowUp { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
        public string U_MemoFollowUp { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.FollowUpSource U_SourceFollowUp { get { return Get<CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.FollowUpSource>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
    }

    public class ScheduleRouteTemplates : ChildBeans<IScheduleRouteTemplates>, IScheduleRouteTemplates
    {
        /// <summary>
        /// A read-only view of the row's LineId, like the one on ScheduleTasks.
        /// </summary>
        public int U_LineNum { get { return Get<int>("LineId"); } }
        public ScheduleRouteTemplates(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_PMS4"; }
        }

        public int U_Sequence { get { return Get<int>(); } set { Set(value); } }
        public string U_TemplateCode { get { return Get<string>(); } set { Set(value); } }
        public string U_JobScope { get { return Get<string>(); } set { Set(value); } }
        public string U_MICode { get { return Get<string>(); } set { Set(value); } }
        public string U_Description { get { return Get<string>(); } set { Set(value); } }
        public string U_MIExclude { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_Dependent { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_HasAdvRelation { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
        public string U_AdvRelationType { get { return Get<string>(); } set { Set(value); } }
        public TimeSpan U_Duration { get { return Common.DurationField.Get(FieldDictionary); } set { Common.DurationField.Set(FieldDictionary, value); } }
        public TimeSpan U_HoursPerDay { get { return Common.DurationField.Get(FieldDictionary); } set { Common.DurationField.Set(FieldDictionary, value); } }
        public string U_MOPriority { get { return Get<string>(); } set { Set(value); } }
        public string U_ParentMO { get { return Get<string>(); } set { Set(value); } }
    }

    public class ScheduleRouteTasks : ChildBeans<IScheduleRouteTasks>, IScheduleRouteTasks
    {
        /// <summary>
        /// A read-only view of the row's LineId, like the one on ScheduleTasks.
        /// </summary>
        public int U_LineNum { get { return Get<int>("LineId"); } }
        public ScheduleRouteTasks(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_PMS5"; }
        }

        public int U_TemplateLineNo { get { return Get<int>(); } set { Set(value); } }
        public string U_TaskCode { get { return Get<string>(); } set { Set(value); } }
        public string U_TaskName { get { return Get<string>(); } set { Set(value); } }
        public string U_Trade { get { return Get<string>(); } set { Set(value); } }
        public TimeSpan U_EstimatedDuration { get { return Common.DurationField.Get(FieldDictionary); } set { Common.DurationField.Set(FieldDictionary, value); } }
        public int U_PeopleRequired { get { return Get<int>(); } set { Set(value); } }
    }

    public class ScheduleRouteChecklists : ChildBeans<IScheduleRouteChecklists>, IScheduleRouteChecklists
    {
        public ScheduleRouteChecklists(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_PMS6"; }
        }

        public int U_RouteTaskLineNum { get { return Get<int>(); } set { Set(value); } }
        public string U_CheckCode { get { return Get<string>(); } set { Set(value); } }
        public string U_CheckScope { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.CheckpointType U_Type { get { return Get<CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.CheckpointType>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_RequiredEntry { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_Done { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
        public string U_MeterType { get { return Get<string>(); } set { Set(value); } }
        public string U_Findings { get { return Get<string>(); } set { Set(value); } }
        public string U_MICode { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_FollowUp { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
        public string U_MemoFollowUp { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.FollowUpSource U_SourceFollowUp { get { return Get<CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.FollowUpSource>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
    }

    public class ScheduleRouteMaterials : ChildBeans<IScheduleRouteMaterials>, IScheduleRouteMaterials
    {
        public ScheduleRouteMaterials(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_PMS7"; }
        }

        public int U_TemplateLineNo { get { return Get<int>(); } set { Set(value); } }
        public string U_MaterialListCode { get { return Get<string>(); } set { Set(value); } }
        public string U_MaterialListDesc { get { return Get<string>(); } set { Set(value); } }
        public string U_MaterialListClass { get { return Get<string>(); } set { Set(value); } }
        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
        public string U_RevisionCode { get { return Get<string>(); } set { Set(value); } }
        public string U_ItemName { get { return Get<string>(); } set { Set(value); } }
        public double U_Quantity { get { return Get<double>(); } set { Set(value); } }
        public string U_UoM { get { return Get<string>(); } set { Set(value); } }
        public string U_WhsCode { get { return Get<string>(); } set { Set(value); } }
        public string U_IssueType { get { return Get<string>(); } set { Set(value); } }
    }

    public class ScheduleRouteTools : ChildBeans<IScheduleRouteTools>, IScheduleRouteTools
    {
        public ScheduleRouteTools(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_PMS8"; }
        }

        public int U_TemplateLineNo { get { return Get<int>(); } set { Set(value); } }
        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
        public string U_ItemName { get { return Get<string>(); } set { Set(value); } }
        public string U_MICode { get { return Get<string>(); } set { Set(value); } }
        public string U_MIName { get { return Get<string>(); } set { Set(value); } }
        public string U_SerialNo { get { return Get<string>(); } set { Set(value); } }
        public string U_Description { get { return Get<string>(); } set { Set(value); } }
        public double U_Hours { get { return Get<double>(); } set { Set(value); } }
        public double U_Quantity { get { return Get<double>(); } set { Set(value); } }
        public double U_TotalHours { get { return Get<double>(); } set { Set(value); } }
        public string U_MO { get { return Get<string>(); } set { Set(value); } }
    }

    public class ScheduleMaterials : ChildBeans<IScheduleMaterials>, IScheduleMaterials
    {
        public ScheduleMaterials(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            // Unlike the route tables, these rows are copied onto each generated order by
            // MaintenanceOrderGenerator.CreateOrder.
            get { return "DORBEFEN_PMS9"; }
        }

        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
        public string U_RevisionCode { get { return Get<string>(); } set { Set(value); } }
        public string U_ItemName { get { return Get<string>(); } set { Set(value); } }
        public double U_Quantity { get { return Get<double>(); } set { Set(value); } }
        public string U_UoM { get { return Get<string>(); } set { Set(value); } }
        public string U_WhsCode { get { return Get<string>(); } set { Set(value); } }
        public string U_IssueType { get { return Get<string>(); } set { Set(value); } }
    }

    public class ScheduleTools : ChildBeans<IScheduleTools>, IScheduleTools
    {
        public ScheduleTools(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            // Also copied onto each generated order, with every field except U_MO.
            get { return "DORBEFEN_PMS10"; }
        }

        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
        public string U_ItemName { get { return Get<string>(); } set { Set(value); } }
        public string U_MICode { get { return Get<string>(); } set { Set(value); } }
        public string U_MIName { get { return Get<string>(); } set { Set(value); } }
        public string U_SerialNo { get { return Get<string>(); } set { Set(value); } }
        public string U_Description { get { return Get<string>(); } set { Set(value); } }
        public double U_Hours { get { return Get<double>(); } set { Set(value); } }
        public double U_Quantity { get { return Get<double>(); } set { Set(value); } }
        public double U_TotalHours { get { return Get<double>(); } set { Set(value); } }
        public string U_MO { get { return Get<string>(); } set { Set(value); } }
    }

    public class ScheduleAttachments : ChildBeans<IScheduleAttachments>, IScheduleAttachments
    {
        public ScheduleAttachments(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_PMS11"; }
        }

        public string U_Path { get { return Get<string>(); } set { Set(value); } }
        public string U_FileName { get { return Get<string>(); } set { Set(value); } }
        public DateTime U_AttDate { get { return Get<DateTime>(); } set { Set(value); } }
    }
}

// Members the PM schedule screen's choose-from-list handler (ScheduleEventHandler.OnChooseFromListAfter) calls and no
// file of the first commit holds, written from that caller.
namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.Schedule
{
    public partial interface ISchedule
    {
        /// <summary>Adds the checklist of the task to the schedule's checklist, tied to the schedule's task line.</summary>
        void CreateChecklistFromTaskTemplate(string taskCode, int taskLineNum);
    }

    public partial class Schedule
    {
        /// <summary>
        /// Loads the task by code and appends one schedule checklist row for each filled row of its
        /// checklist, all tied to taskLineNum. Rows the schedule already holds are left as they
        /// are.
        /// </summary>
        public void CreateChecklistFromTaskTemplate(string taskCode, int taskLineNum)
        {
            var task = (ITask)UdoFactoryClass.CreateDocument(Token, ObjectTypes.Task);
            // When the task cannot be loaded, nothing is added and no error is reported.
            if (task.GetByKey(taskCode) != 0)
                return;
            foreach (IChecklist line in task.Checklists)
            {
                // Rows the task's checklist marks as not filled are skipped.
                if (!((ChildBeans)(object)line).IsRowFilled())
                    continue;
                // Add starts a new row, and the assignments below fill it through the collection's
                // field properties.
                checklists.Add();
                checklists.U_TaskLineNum = taskLineNum;
                checklists.U_Sequence = line.U_Sequence;
                checklists.U_CheckCode = line.U_CheckCode;
                checklists.U_CheckScope = line.U_CheckScope;
                checklists.U_Type = line.U_Type;
                checklists.U_RequiredEntry = line.U_RequiredEntry;
                // Done, follow-up and remarks are copied here too. The generator does not copy
                // Done or the follow-up fields onto orders.
                checklists.U_Done = line.U_Done;
                checklists.U_MeterType = line.U_MeterType;
                checklists.U_Findings = line.U_Findings;
                checklists.U_MICode = line.U_MICode;
                checklists.U_FollowUp = line.U_FollowUp;
                checklists.U_MemoFollowUp = line.U_MemoFollowUp;
                checklists.U_SourceFollowUp = line.U_SourceFollowUp;
                checklists.U_Remarks = line.U_Remarks;
            }
        }
    }

    public partial interface IScheduleServicedMIs
    {
        /// <summary>The last maintenance order's number and status and the meter reading's number, kept per line while the screen fills it (not stored; no column shows them).</summary>
        string DS_LastMODocNum { get; set; }
        string DS_LastMOStatus { get; set; }
        string DS_MeterReadingDocNum { get; set; }
    }

    public partial class ScheduleServicedMIs
    {
        /// <summary>
        /// These go through GetLineValue and SetLineValue instead of Get and Set.
        /// </summary>
        public string DS_LastMODocNum { get { return GetLineValue(); } set { SetLineValue(value); } }
        public string DS_LastMOStatus { get { return GetLineValue(); } set { SetLineValue(value); } }
        public string DS_MeterReadingDocNum { get { return GetLineValue(); } set { SetLineValue(value); } }
    }
}

// Members the PM schedule screen's handlers (ScheduleEventHandler.ConstructorAndCombo, .ClickEvents, .Validation) call and no file of
// the first commit holds, written from those callers and the schedule's tables (DORBEFEN_OPMS/PMS1).
namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.Schedule
{
    public partial interface ISchedule
    {
        /// <summary>Throws when the header's frequency or warning is negative or the warning is longer than the frequency.</summary>
        void CheckFrequencyWarningConstraints();

        /// <summary>Throws when the header's meter interval or warning is negative or the warning is above the interval.</summary>
        void CheckMeterWarningConstraints();
    }

    public partial interface IScheduleServicedMIs
    {
        DateTime U_CurrentTriggerDate { get; set; }
        DateTime U_CurrentTriggerTime { get; set; }
        DateTime U_LastTriggerDate { get; set; }
        DateTime U_LastTriggerTime { get; set; }
        double U_LastTriggerValue { get; set; }
        DateTime U_LastServiceEndDate { get; set; }
        DateTime U_LastServiceEndTime { get; set; }
        double U_LastServiceEndValue { get; set; }
        string U_TriggeredBy { get; set; }

        /// <summary>The same checks as the header's, on the current line.</summary>
        void CheckFrequencyWarningConstraints();
        void CheckMeterWarningConstraints();

        /// <summary>
        /// The required date is the starting date and time plus one frequency (PerformEvery of its type),
        /// the trigger date that less the warning. With SetInitDate the starting date is first set
        /// to the last service's end, or to now when there was none.
        /// </summary>
        void CalculateTriggerAndRequredDate(bool SetInitDate);

        /// <summary>The trigger date and time: the required date and time less the frequency warning.</summary>
        void CalculateCurrentTriggerDate();

        /// <summary>The meter counterpart: required value = starting value + interval; SetInitValue starts from the last service's end value.</summary>
        void CalculateTriggerAndRequredMeterValue(bool SetInitValue);

        /// <summary>The trigger value: the required meter value less the meter warning.</summary>
        void CalculateCurrentTriggerMeterValue();
    }

    public partial class Schedule
    {
        /// <summary>
        /// The header check passes the header's frequency and warning to the helper shared with the
        /// lines.
        /// </summary>
        public void CheckFrequencyWarningConstraints()
        {
            ScheduleServicedMIs.CheckFrequency(U_PerformEvery, U_PerformEveryType, U_FreqWarning, U_FreqWarningType);
        }

        public void CheckMeterWarningConstraints()
        {
            ScheduleServicedMIs.CheckMeter(U_MeterInterval, U_MeterWarning);
        }
    }

    public partial class ScheduleServicedMIs
    {
        /// <summary>
        /// Trigger and last-service moments follow the same split as the required moment: date from
        /// the Date field, time of day from the Time field.
        /// </summary>
        public DateTime U_CurrentTriggerDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_CurrentTriggerTime { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_LastTriggerDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_LastTriggerTime { get { return Get<DateTime>(); } set { Set(value); } }
        public double U_LastTriggerValue { get { return Get<double>(); } set { Set(value); } }
        public DateTime U_LastServiceEndDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_LastServiceEndTime { get { return Get<DateTime>(); } set { Set(value); } }
        public double U_LastServiceEndValue { get { return Get<double>(); } set { Set(value); } }
        public string U_TriggeredBy { get { return Get<string>(); } set { Set(value); } }

        public void CheckFrequencyWarningConstraints()
        {
            CheckFrequency(U_PerformEvery, U_PerformEveryType, U_FreqWarning, U_FreqWarningType);
        }

        public void CheckMeterWarningConstraints()
        {
            CheckMeter(U_MeterInterval, U_MeterWarning);
        }

        /// <summary>
        /// Sets the starting moment when asked, then derives the required moment from it, then the
        /// trigger moment through CalculateCurrentTriggerDate.
        /// </summary>
        public void CalculateTriggerAndRequredDate(bool SetInitDate)
        {
            if (SetInitDate)
            {
                // The last service end counts as present when its date is not the default. Its
                // time of day comes from U_LastServiceEndTime; with no last service, the current
                // local time is used.
                DateTime start = U_LastServiceEndDate != default(DateTime) ? U_LastServiceEndDate.Date + U_LastServiceEndTime.TimeOfDay : DateTime.Now;
                U_StartingDate = start.Date;
                U_StartingTime = start;
            }
            // Without a starting date, nothing is derived and the required and trigger fields keep
            // their values.
            if (U_StartingDate == default(DateTime))
                return;
            // Starting 09:00 with every 2 Hour gives a required moment of 11:00 the same day. The
            // date part goes into U_RequiredDate and the full value into U_RequiredTime.
            DateTime required = AddPeriod(U_StartingDate.Date + U_StartingTime.TimeOfDay, U_PerformEvery, U_PerformEveryType);
            U_RequiredDate = required.Date;
            U_RequiredTime = required;
            CalculateCurrentTriggerDate();
        }

        public void CalculateCurrentTriggerDate()
        {
            // With no required date set, the trigger fields are left untouched.
            if (U_RequiredDate == default(DateTime))
                return;
            // The warning is applied as a negative count. Required 08:00 with a warning of 2 Hour
            // gives a trigger of 06:00, and a warning of 0 makes the trigger equal the required
            // moment.
            DateTime trigger = AddPeriod(U_RequiredDate.Date + U_RequiredTime.TimeOfDay, -U_FreqWarning, U_FreqWarningType);
            U_CurrentTriggerDate = trigger.Date;
            U_CurrentTriggerTime = trigger;
        }

        public void CalculateTriggerAndRequredMeterValue(bool SetInitValue)
        {
            // With SetInitValue, the last service end value replaces the starting value, including
            // 0 when none was recorded.
            if (SetInitValue)
                U_StartingValue = U_LastServiceEndValue;
            // Starting 1000 with interval 500 gives a required value of 1500; a meter warning of
            // 50 then sets the trigger value to 1450.
            U_RequiredMeterValue = U_StartingValue + U_MeterInterval;
            CalculateCurrentTriggerMeterValue();
        }

        public void CalculateCurrentTriggerMeterValue()
        {
            U_CurrentTriggerValue = U_RequiredMeterValue - U_MeterWarning;
        }

        /// <summary>The moment plus count units of the type's code (Min, Hour, Day, Mon, Year; 001's valid values).</summary>
        internal static DateTime AddPeriod(DateTime moment, int count, string type)
        {
            // Any type other than Min, Hour, Day or Year, including null or an empty string, is
            // treated as months. Negative counts move backwards in time.
            switch (type)
            {
                case "Min": return moment.AddMinutes(count);
                case "Hour": return moment.AddHours(count);
                case "Day": return moment.AddDays(count);
                case "Year": return moment.AddYears(count);
                // AddMonths keeps the day of month when it can and otherwise uses the last day of
                // the target month, so day 31 plus one month can land on day 28, 29 or 30.
                default: return moment.AddMonths(count);
            }
        }

        internal static void CheckFrequency(int every, string everyType, int warning, string warningType)
        {
            // Either count below zero throws before the lengths are compared. Zero values pass.
            if (every < 0 || warning < 0)
                throw new ArgumentException("The frequency and its warning cannot be negative.");
            // The lengths are compared as real spans starting today, so mixed units are measured
            // against the calendar. A warning of 40 Day against every 1 Mon always throws, while
            // 30 Day against 1 Mon passes or throws depending on the length of the coming month.
            DateTime start = DateTime.Today;
            if (AddPeriod(start, warning, warningType) > AddPeriod(start, every, everyType))
                throw new ArgumentException("The frequency warning cannot be longer than the frequency.");
        }

        internal static void CheckMeter(double interval, double warning)
        {
            if (interval < 0 || warning < 0)
                throw new ArgumentException("The meter interval and its warning cannot be negative.");
            // A warning equal to the interval is allowed: interval 100 with warning 100 passes,
            // and warning 101 throws.
            if (warning > interval)
                throw new ArgumentException("The meter warning cannot be above the meter interval.");
        }
    }
}
