using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;

namespace CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment
{
    public partial interface IOperationTimeRecordingAdjustmentLines
    {
        /// <summary>Sets the working hours to the time from the start (date and time) to the end.</summary>
        void CalculateDuration();
        /// <summary>Sets the working hours to the resource calendar's working time between the start and the end.</summary>
        void CalculateDurationBaseOnResourceCalendar();
    }

    public partial class OperationTimeRecordingAdjustmentLines
    {
        public void CalculateDuration()
        {
            U_WorkingHours = LineDuration.Plain(U_StartDate, U_StartTime, U_EndDate, U_EndTime);
        }

        public void CalculateDurationBaseOnResourceCalendar()
        {
            U_WorkingHours = LineDuration.OnResourceCalendar(MasterBean.Token, U_RscCode, U_StartDate, U_StartTime, U_EndDate, U_EndTime);
        }
    }
}
