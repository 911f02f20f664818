/*
 * Declares, through the LoadForm attribute, the rework reason codes form with its XML layout and
 * the Manufacturing and Basic licence types; initialization only makes the form visible.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
namespace CylaLia.ProcessForce.UI.Forms.Custom.ReworkReasons
{
    [LoadForm("DORBEFEN_RWReasonCodes", @"UI/Forms/Custom/ReworkReasons/DORBEFEN_ReworkReasonForm.xml", new string[]
    {
        "DORBEFEN_RWReason"
    }, RequiredLicenceType.Manufacturing, RequiredLicenceType.Basic)]
    public class ReworkReasonForm : AbstractFormInitializer
    {
        public ReworkReasonForm(Application application) : base(application)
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
