/*
 * Declares, through the LoadForm attribute, the scrap reason codes form with its XML layout and
 * the Manufacturing and Basic licence types; initialization only makes the form visible.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
namespace CylaLia.ProcessForce.UI.Forms.Custom.ScrapReasons
{
    [LoadForm("DORBEFEN_SCReasonCodes", @"UI/Forms/Custom/ScrapReasons/DORBEFEN_ScrapReasonForm.xml", new string[]
    {
        "DORBEFEN_SCReason"
    }, RequiredLicenceType.Manufacturing, RequiredLicenceType.Basic)]
    public class ScrapReasonForm : AbstractFormInitializer
    {
        public ScrapReasonForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            // No items or data sources are configured here; showing the form is the only setup
            // step.
            form.Visible = true;
        }
    }
}
