namespace CylaLia.ProcessForce.Tools.Schedule
{
    internal partial class ScheduleResultModel
    {
        /// <summary>
        /// The board's Schedule button: the ticked orders scheduled from their planning dates
        /// (Reschedule). A judgement: the form gives nothing more, as its handler reads the form into
        /// the model before and writes the model back after.
        /// </summary>
        internal void Reschedule(SAPbouiCOM.Form frm)
        {
            Reschedule();
        }
    }
}
