using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.Schedule
{
    [UDOObject(ObjectTypes.Schedule, ObjectTypes.MP_Schedule, ObjectTypes.otMaintenanceSchedule, ObjectTypes.PMSchedule, ObjectTypes.PF_PMSchedule, ObjectTypes.PFM_ScheduleSetup, ObjectTypes.PlantMaintenanceSchedule, ObjectTypes.pf_PMSchedule, ObjectTypes.UDO_F_PMSchedule_D, ObjectTypes.DORBEFEN_PMSchedule, ObjectTypes.UDO_BasedPreventiveMaintenanceSchedule)]
    public partial class Schedule : UDOBean, ISchedule
    {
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

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_PMType { get { return Get<string>(); } set { Set(value); } }
        public string U_PMClassCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Supervisor { get { return Get<string>(); } set { Set(value); } }
        public DateTime U_DeactivatedDate { get { return Get<DateTime>(); } set { Set(value); } }
        public string U_OutOfService { get { return Get<string>(); } set { Set(value); } }
        public string U_TimeBased { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_MeterBased { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
        public string U_Extluding { get { return Get<string>(); } set { Set(value); } }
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
        public string U_MICode { get { return Get<string>(); } set { Set(value); } }
        public string U_MIName { get { return Get<string>(); } set { Set(value); } }
        public string U_MeterType { get { return Get<string>(); } set { Set(value); } }
        public string U_MOTemplate { get { return Get<string>(); } set { Set(value); } }
        public string U_MOClassCode { get { return Get<string>(); } set { Set(value); } }
        public string U_MOCategoryCode { get { return Get<string>(); } set { Set(value); } }
        public string U_MaterialListCode { get { return Get<string>(); } set { Set(value); } }
        public string U_MaterialListName { get { return Get<string>(); } set { Set(value); } }
        public string U_MaterialListClass { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_ManualTrigger { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }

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
        public TimeSpan U_MODuration { get { return Common.DurationField.Get(FieldDictionary); } set { Common.DurationField.Set(FieldDictionary, value); } }
        public TimeSpan U_HoursPerDay { get { return Common.DurationField.Get(FieldDictionary); } set { Common.DurationField.Set(FieldDictionary, value); } }
        public string U_TimeBased { get { return Get<string>(); } set { Set(value); } }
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
        public int U_LastMODocEntry { get { return Get<int>(); } set { Set(value); } }
        public DateTime U_DeactivatedDate { get { return Get<DateTime>(); } set { Set(value); } }
        public string U_OutOfService { get { return Get<string>(); } set { Set(value); } }
    }

    public class ScheduleTasks : ChildBeans<IScheduleTasks>, IScheduleTasks
    {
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
