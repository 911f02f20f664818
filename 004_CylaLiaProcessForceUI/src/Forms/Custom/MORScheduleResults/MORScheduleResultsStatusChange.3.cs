/*
 * Registers the status-change form by its menu and action uid, tied to its XML layout and the
 * ProcessForce manufacturing licence. InitializeForm adds nothing, so the form opens as the XML
 * defines it.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API;
using NLog;

namespace CylaLia.ProcessForce.UI.Forms.Custom.MORScheduleResults
{
    [LoadForm(MenuUid: "DORBEFEN_SchBoaStaCha",
            XmlFile: @"UI/Forms/Custom/MORScheduleResults/DORBEFEN_MORScheduleResultsStatusChange.xml",
            ActionUids: new string[] { "DORBEFEN_SchBoaStaCha" }, RequiredLicence: RequiredLicenceType.ProcessForceManufacturing)]
    public class MORScheduleResultsStatusChange : AbstractFormInitializer
    {
        static string query = string.Empty;
        public MORScheduleResultsStatusChange(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
        }

        // Holds the same string used as MenuUid and ActionUids in the attribute above.
        public const string Code = "DORBEFEN_SchBoaStaCha";
    }
}
