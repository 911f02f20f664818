/*
 * Opens the rework reason code form. The LoadForm attribute ties the form identifier to its XML
 * layout and required licence types, and initialization only makes the loaded form visible.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ReworkReasons
{
    [LoadForm("DORBEFEN_RWReasonCodes",
            "UI/Forms/Custom/ReworkReasons/DORBEFEN_ReworkReasonForm.xml",
            new string[] { "DORBEFEN_RWReason" },
            RequiredLicenceType.PSbaseSine, RequiredLicenceType.PF)]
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
