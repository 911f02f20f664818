/*
 * Implements the maintenance task bean over header table DORBEFEN_OTSK, with child lines in
 * DORBEFEN_TSK1 (checklists) and DORBEFEN_TSK4 (attachments). The task builds and registers both
 * child collections in its constructor and hands out the same instances through its properties. As
 * a result, a line position chosen through one reference is seen through every other. A second
 * part gives each checklist line a non-stored DS_PhysicalMICode. UpdateChecklistDataSources fills
 * that value for all lines by asking MaintenanceOrder for the effective meter of each line's item
 * and meter type.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.Task
{
    [UDOObject(ObjectTypes.Task, ObjectTypes.Tasks, ObjectTypes.UDO_F_DORBEFEN_Task_D, ObjectTypes.tasks, ObjectTypes.UDO_M_Task)]
    public partial class Task : UDOBean, ITask
    {
        /// <summary>
        /// Held as the concrete type and created once in the constructor; the Checklists property
        /// returns this same instance.
        /// </summary>
        private readonly Checklist checklists;
        private readonly TaskAttachments attachments;

        /// <summary>
        /// The token goes to the base bean and is reused by UpdateChecklistDataSources for meter
        /// lookups. The registration names equal the property names.
        /// </summary>
        public Task(string token) : base(token)
        {
            // RegisterChild returns the child it registers, so the field and the registered
            // collection are the same object.
            checklists = RegisterChild(new Checklist(this), "Checklists");
            attachments = RegisterChild(new TaskAttachments(this), "Attachments");
        }

        /// <summary>
        /// UDO code under which this bean is identified, separate from the header table name below.
        /// </summary>
        public override string UDOCode
        {
            get { return "DORBEFEN_Task"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OTSK"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_Description { get { return Get<string>(); } set { Set(value); } }
        public string U_Class { get { return Get<string>(); } set { Set(value); } }
        public string U_Trade { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// Unlike the other fields, the duration is read and written through Common.DurationField
        /// on the whole FieldDictionary, not through Get/Set.
        /// </summary>
        public TimeSpan U_EstimatedDuration { get { return Common.DurationField.Get(FieldDictionary); } set { Common.DurationField.Set(FieldDictionary, value); } }
        public int U_PeopleRequired { get { return Get<int>(); } set { Set(value); } }
        public string U_OutOfService { get { return Get<string>(); } set { Set(value); } }
        public string U_Language { get { return Get<string>(); } set { Set(value); } }
        public string U_PrintWithDocument { get { return Get<string>(); } set { Set(value); } }
        public string U_Instructions { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }

        /// <summary>
        /// Returns the shared instance, so a line selected by SetCurrentLine (as in
        /// UpdateChecklistDataSources) is the one every caller then reads.
        /// </summary>
        public IChecklist Checklists
        {
            get { return checklists; }
        }

        public ITaskAttachments Attachments
        {
            get { return attachments; }
        }
    }

    public partial class Checklist : ChildBeans<IChecklist>, IChecklist
    {
        /// <summary>
        /// A line collection needs its master bean and is created only by a task's constructor
        /// here.
        /// </summary>
        public Checklist(UDOBean masterBean) : base(masterBean)
        {
        }

        /// <summary>
        /// Line table of the checklist, distinct from the header table DORBEFEN_OTSK.
        /// </summary>
        public override string TableName
        {
            get { return "DORBEFEN_TSK1"; }
        }

        public int U_Sequence { get { return Get<int>(); } set { Set(value); } }
        public string U_CheckCode { get { return Get<string>(); } set { Set(value); } }
        public string U_CheckScope { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// Enum-typed fields go through the same generic Get/Set as strings, with the enum as the
        /// type argument.
        /// </summary>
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
        public string U_Aspect { get { return Get<string>(); } set { Set(value); } }
        public string U_AspectDescription { get { return Get<string>(); } set { Set(value); } }
        public string U_PointType { get { return Get<string>(); } set { Set(value); } }
        public string U_PointTypeDescription { get { return Get<string>(); } set { Set(value); } }
        public string U_TemplateMainOrder { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.MaintenanceOrderStatus U_MainOrderStatus { get { return Get<CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.MaintenanceOrderStatus>(); } set { Set(value); } }
        public string U_MainOrderPriority { get { return Get<string>(); } set { Set(value); } }
        public string U_UpdatedBy { get { return Get<string>(); } set { Set(value); } }
        public DateTime U_UpdateDate { get { return Get<DateTime>(); } set { Set(value); } }
    }

    /// <summary>
    /// Not partial, unlike Checklist, so it gets no extra line values elsewhere.
    /// </summary>
    public class TaskAttachments : ChildBeans<ITaskAttachments>, ITaskAttachments
    {
        public TaskAttachments(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            // Attachment lines have a separate line table from the checklist lines.
            get { return "DORBEFEN_TSK4"; }
        }

        public string U_FullPath { get { return Get<string>(); } set { Set(value); } }
        public string U_Path { get { return Get<string>(); } set { Set(value); } }
        public string U_FileName { get { return Get<string>(); } set { Set(value); } }
        public DateTime U_AttDate { get { return Get<DateTime>(); } set { Set(value); } }
    }
}

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.Task
{
    public partial interface IChecklist
    {
        /// <summary>The item that physically carries the line item's effective meter of U_MeterType (its U_PhysicalMICode); not stored.</summary>
        string DS_PhysicalMICode { get; set; }
    }

    public partial class Checklist
    {
        /// <summary>
        /// Stored as a per-line value through GetLineValue/SetLineValue rather than Get/Set, so it
        /// follows the current line like the stored fields.
        /// </summary>
        public string DS_PhysicalMICode { get { return GetLineValue(); } set { SetLineValue(value); } }
    }

    public partial class Task
    {
        /// <summary>
        /// Fills the DS_ values of the checklist lines from the effective meter of the line's meter
        /// type on the line's maintainable item (as the maintenance order template's lines). The
        /// current line is kept.
        /// </summary>
        public void UpdateChecklistDataSources()
        {
            int current = checklists.CurrentPos;
            for (int line = 0; line < checklists.Count; line++)
            {
                // Must come before the reads and the write below, which all act on the current
                // line.
                checklists.SetCurrentLine(line);
                // Looked up once per line from that line's own MI code and meter type, using this
                // bean's token.
                string[] meter = MaintenanceOrder.MaintenanceOrder.GetEffectiveMeter(Token, checklists.U_MICode, checklists.U_MeterType);
                // Index 2 of the returned array is taken, so the lookup has to return at least
                // three elements.
                checklists.DS_PhysicalMICode = meter[2];
            }
            // Restores only a position that is still in range. If there was no current line (a
            // negative position), the last line visited stays current; with no lines, nothing
            // changes.
            if (current >= 0 && current < checklists.Count)
                checklists.SetCurrentLine(current);
        }
    }
}
