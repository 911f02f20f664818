/*
 * Registers the schedule-results status-change form for loading; InitializeForm does nothing, so
 * the form appears as its XML layout defines it.
 */
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core;

namespace CylaLia.ProcessForce.UI.Forms.Custom.MORScheduleResults
{
    [LoadForm("DORBEFEN_SchBoaStaCha", "UI/Forms/Custom/MORScheduleResults/DORBEFEN_MORScheduleResultsStatusChange.xml", new string[] { "DORBEFEN_SchBoaStaCha" }, RequiredLicenceType.Scheduling, RequiredLicenceType.Standard)]
    public class MORScheduleResultsStatusChange : AbstractFormInitializer
    {
        // Static, so one value is shared by all instances and readable without one; it starts
        // empty.
        public static string query = string.Empty;

        public MORScheduleResultsStatusChange(Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
        }
    }
}
