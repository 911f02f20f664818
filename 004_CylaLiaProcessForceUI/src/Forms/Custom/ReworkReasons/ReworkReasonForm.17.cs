/*
 * Declares, through the LoadForm attribute, a form with its id, XML layout path, one associated
 * object name and two licence types. Its initialisation does nothing but make the form visible.
 */
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ReworkReasons
{
    [LoadForm("DORBEFEN_RWReasonCodes", "UI/Forms/Custom/ReworkReasons/DORBEFEN_ReworkReasonForm.xml", new string[1] { "DORBEFEN_RWReason" }, RequiredLicenceType.PFPlus, RequiredLicenceType.PF)]
    public class ReworkReasonForm : AbstractFormInitializer
    {

        public ReworkReasonForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // The catch rethrows unchanged, so any failure to show the form reaches the caller
                // as is.
                form.Visible = true;
            }
            catch
            {
                throw;
            }
        }
    }
}
