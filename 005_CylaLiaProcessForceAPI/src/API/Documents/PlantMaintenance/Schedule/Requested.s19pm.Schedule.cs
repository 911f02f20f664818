// Members the PM schedule screen's choose-from-list handler (ScheduleEventHandler.3.2) calls and no
// file of the first commit holds, written from that caller.
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Task;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.Schedule
{
    public partial interface ISchedule
    {
        /// <summary>Adds the checklist of the task to the schedule's checklist, tied to the schedule's task line.</summary>
        void CreateChecklistFromTaskTemplate(string taskCode, int taskLineNum);
    }

    public partial class Schedule
    {
        public void CreateChecklistFromTaskTemplate(string taskCode, int taskLineNum)
        {
            var task = (ITask)UdoFactoryClass.CreateDocument(Token, ObjectTypes.Task);
            if (task.GetByKey(taskCode) != 0)
                return;
            foreach (IChecklist line in task.Checklists)
            {
                if (!((ChildBeans)(object)line).IsRowFilled())
                    continue;
                checklists.Add();
                checklists.U_TaskLineNum = taskLineNum;
                checklists.U_Sequence = line.U_Sequence;
                checklists.U_CheckCode = line.U_CheckCode;
                checklists.U_CheckScope = line.U_CheckScope;
                checklists.U_Type = line.U_Type;
                checklists.U_RequiredEntry = line.U_RequiredEntry;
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
        public string DS_LastMODocNum { get { return GetLineValue(); } set { SetLineValue(value); } }
        public string DS_LastMOStatus { get { return GetLineValue(); } set { SetLineValue(value); } }
        public string DS_MeterReadingDocNum { get { return GetLineValue(); } set { SetLineValue(value); } }
    }
}
