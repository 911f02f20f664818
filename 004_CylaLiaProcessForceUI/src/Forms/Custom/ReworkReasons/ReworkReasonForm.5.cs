/*
 * Registers the rework reason form through the LoadForm attribute, which supplies a form id, an
 * XML layout path, a string array and two licence types. Initialization only makes the form
 * visible.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Services;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ReworkReasons
{
    [
        LoadForm("DORBEFEN_RWReasonCodes", "UI/Forms/Custom/ReworkReasons/DORBEFEN_ReworkReasonForm.xml", new[] { "DORBEFEN_RWReason" }, RequiredLicenceType.Advanced, RequiredLicenceType.Standard)
    ]
    public class ReworkReasonForm : AbstractFormInitializer
    {
        public ReworkReasonForm(Application application) : base(application)
        {
        }
        public override void InitializeForm(Form form)
        {
            form.Visible = true;
        }
    }
}
