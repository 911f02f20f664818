/*
 * Declares, through the LoadForm attribute, a reason-code form with its XML layout, one object
 * name and two licence types. Initialisation only makes it visible.
 */
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ScrapReasons
{
    [LoadForm("DORBEFEN_SCReasonCodes", "UI/Forms/Custom/ScrapReasons/DORBEFEN_ScrapReasonForm.xml", new string[1] { "DORBEFEN_SCReason" }, RequiredLicenceType.PFPlus, RequiredLicenceType.PF)]
    public class ScrapReasonForm : AbstractFormInitializer
    {

        public ScrapReasonForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Showing the form is the whole setup; the catch rethrows, so errors pass to the
                // caller unchanged.
                form.Visible = true;
            }
            catch
            {
                throw;
            }
        }
    }
}
