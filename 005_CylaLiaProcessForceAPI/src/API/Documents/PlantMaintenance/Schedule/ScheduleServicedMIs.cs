namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.Schedule
{
    public partial interface IScheduleServicedMIs
    {
        /// <summary>The line's number in its table (LineId), read only.</summary>
        int U_LineNum { get; }

        /// <summary>The code of the schedule the line belongs to, read only.</summary>
        string Code { get; }
    }

    public partial class ScheduleServicedMIs
    {
        public int U_LineNum { get { return Get<int>("LineId"); } }

        public string Code { get { return ((Schedule)MasterBean).Code; } }
    }
}
